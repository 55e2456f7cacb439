using System.Collections;
using UnityEngine;

internal class InfoHolderDeferredUploadingMonitor : MonoBehaviour
{
	private void OnLevelWasLoaded(int id)
	{
		// A new scene restarts any upload still waiting from the previous one. The pending info
		// stays set until its upload starts, so others can wait for it, and is then cleared, so
		// each request uploads once.
		StopCoroutine("OnUpload");
		if (InfoHolder.PlayerInfoForDeferredUploading != null)
		{
			StartCoroutine("OnUpload");
		}
	}

	private IEnumerator OnUpload()
	{
		Debug.Log("Deferred uploading requested...");

		// Waits one frame after the load before uploading, and then for any upload still running.
		yield return null;
		while (InfoHolder.IsAlreadyUploading())
			yield return null;

		var info = InfoHolder.PlayerInfoForDeferredUploading;
		InfoHolder.PlayerInfoForDeferredUploading = null;
		if (info == null)
			yield break;

		InfoHolder.UploadPlayerInfo(info, (s) =>
		{
			Debug.Log("Deferred uploading: " + s);
			InfoHolder.RaiseOnDeferredUploadEvent(s);
		});
	}
}
