/*
 * Two player processes share one PlayerPrefs file in turn: the first sets the music slider and
 * flips the Y-inversion toggle on the Options scene, and the second opens Options and reads both
 * values back.
 */
using System.IO;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	public class OptionsTests
	{
		[Fact]
		public void ChangesAreSavedAndShownAfterARestart()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			var prefs = Path.GetTempFileName() + ".json";
			using (var player = new HostProcess(address, prefs))
			{
				player.LogIn("alice");
				player.Run("scene Options");
				player.Run("type BgmSlider 0.3");
				player.Run("click InvertYSlider");
				player.Run("click CloseButton");
				// Waiting for the Saloon lets the close finish before Dispose quits the first
				// process.
				player.Until("scene: Saloon");
			}
			using (var player = new HostProcess(address, prefs))
			{
				player.Run("scene Options");
				var shown = player.Run("show");
				Assert.Contains("UISlider Options/BgmSlider: 0.3", shown);
				Assert.Contains("UIToggle Options/InvertYSlider: on", shown);
			}
			server.Stop();
		}
	}
}
