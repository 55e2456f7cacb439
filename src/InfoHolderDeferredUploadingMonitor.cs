using System.Collections;
using UnityEngine;

internal class InfoHolderDeferredUploadingMonitor : MonoBehaviour
{
	private void OnLevelWasLoaded(int id)
	{
		// A new scene cancels any upload still waiting from the previous one. The pending info is
		// taken and cleared first, so each request uploads once.
		StopCoroutine("OnUpload");
		if (InfoHolder.PlayerInfoForDeferredUploading != null)
		{
			var info = InfoHolder.PlayerInfoForDeferredUploading;
			InfoHolder.PlayerInfoForDeferredUploading = null;
			StartCoroutine("OnUpload", info);
		}
	}

	private IEnumerator OnUpload(PlayerInfo info)
	{
		if (info == null)
			yield break;

		Debug.Log("Deferred uploading requested...");

		// Waits one frame after the load before uploading, and then for any upload still running.
		yield return null;
		while (InfoHolder.IsAlreadyUploading())
			yield return null;

		InfoHolder.UploadPlayerInfo(info, (s) =>
		{
			Debug.Log("Deferred uploading: " + s);
			InfoHolder.RaiseOnDeferredUploadEvent(s);
		});
	}
}
