using UnityEngine;

/// <summary>
/// The loading overlay, which the screens also read as their busy flag: while it is active they
/// ignore their buttons. A scene without one gets it on first use (then it is only the flag).
/// </summary>
public class LoadingIndicatorManager : UnitySingleton<LoadingIndicatorManager>
{
	/// <summary>The overlay object, shown while the indicator is active.</summary>
	public GameObject Indicator;

	bool isActive;

	public bool IsActive
	{
		get { return isActive; }
		set
		{
			isActive = value;
			if (Indicator != null)
				Indicator.SetActive(value);
		}
	}
}
