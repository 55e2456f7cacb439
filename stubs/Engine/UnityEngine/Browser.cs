// Stand-in for the phone's web browser and the app's URL-scheme handler (neither exists here), behind
// Application.OpenURL. The player leaves the app (OnApplicationPause(true) to every object) while the
// browser requests the page through BACKEND_ADDRESS, keeping its cookies (who is signed in on each web
// site) and following redirects on the web. A redirect to any other scheme is the app's own link: as
// a URL-scheme handler does, it is put in PlayerPrefs "url". Then the app is back (OnApplicationPause(false)).
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class WebBrowser
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

		public static void Open(string url)
		{
			EnginePlayer.Post(() => EnginePlayer.Broadcast("OnApplicationPause", true));
			Task.Run(async () => {
				string appLink = null;
				try
				{
					for (var page = new Uri(url); page != null; )
					{
						var location = (await client.GetAsync(BackendAddress.Rewrite(page.AbsoluteUri))).Headers.Location;
						page = location == null ? null : new Uri(page, location);
						if (page != null && page.Scheme != "http" && page.Scheme != "https")
						{
							appLink = page.AbsoluteUri;
							page = null;
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Browser: " + url + ": " + e.GetBaseException().Message);
				}
				EnginePlayer.Post(() => {
					if (appLink != null)
						PlayerPrefs.SetString("url", appLink);
					EnginePlayer.Broadcast("OnApplicationPause", false);
				});
			});
		}
	}
}
