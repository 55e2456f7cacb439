using UnityEngine;

/// <summary>
/// Shows a short message for a few seconds. A scene without one gets it on first use.
/// </summary>
public class ToastManager : UnitySingleton<ToastManager>
{
	public float ShowSeconds = 2.5f;

	UILabel label;

	protected override void OnConstruct()
	{
		label = GetComponent<UILabel>() ?? gameObject.AddComponent<UILabel>();
		label.enabled = false;
	}

	public void ShowToast(string message)
	{
		label.text = message;
		label.enabled = true;
		CancelInvoke("Hide");
		Invoke("Hide", ShowSeconds);
	}

	void Hide()
	{
		label.enabled = false;
	}
}
