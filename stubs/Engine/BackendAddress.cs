// Stand-in plumbing, not part of any engine: the one setting that points the game at this machine.
// The code names its servers by URL; every stand-in that does network I/O (WWW, the browser behind
// Application.OpenURL, the WebSocket client, the Photon client) sends the request to BACKEND_ADDRESS
// instead, keeping its path and query (wss -> ws, https -> http).
using System;

public static class BackendAddress
{
	/// <summary>host:port of the stand-in servers, from the environment variable BACKEND_ADDRESS.</summary>
	public static string Value
	{
		get
		{
			string value = Environment.GetEnvironmentVariable("BACKEND_ADDRESS");
			if (string.IsNullOrEmpty(value))
				throw new InvalidOperationException("BACKEND_ADDRESS is not set");
			return value;
		}
	}

	/// <summary>The same URL with its scheme made plain and its host:port replaced by BACKEND_ADDRESS.</summary>
	public static string Rewrite(string url)
	{
		var uri = new Uri(url);
		string scheme = uri.Scheme == "wss" || uri.Scheme == "ws" ? "ws" : "http";
		return scheme + "://" + Value + uri.PathAndQuery;
	}
}
