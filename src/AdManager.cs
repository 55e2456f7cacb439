using UnityEngine;

/// <summary>
/// Ads shown while a saloon panel is open. No ad service is built in: this keeps whether ads are
/// showing. A player who bought "no ads" never gets them.
/// </summary>
public class AdManager : UnitySingleton<AdManager>
{
	public bool IsShowingAds { get; private set; }

	public void TryToEnableAds()
	{
		IsShowingAds = UnitySingleton<IapManager>.Instance.GetItemCount(IapManager.IapItems.ItemNoAds) == 0;
	}

	public void DisableAds()
	{
		IsShowingAds = false;
	}
}
