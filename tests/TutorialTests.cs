using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	/// <summary>The tutorial: a new player lands in it, goes through the five stages and reaches the
	/// Saloon for good; from the Saloon's tutorial button, Back returns to the Saloon.</summary>
	public class TutorialTests
	{
		/// <summary>
		/// Builds the line `show` prints for the tutorial caption, so Until can wait on each stage.
		/// </summary>
		static string Caption(string text) { return "HelpCaption: " + text; }

		/// <summary>
		/// Each call is one tap: a half-second wait, then a press and release at (100, 100).
		/// </summary>
		static void Tap(HostProcess player)
		{
			player.Run("wait 0.5");
			player.Run("mouse 100 100 down");
			player.Run("mouse 100 100 up");
		}

		[Fact]
		public void ANewPlayerShootsReloadsAndThrowsThroughTheStagesToTheSaloon()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "carol", firstLogIn: true);
			using (var carol = new HostProcess(address))
			{
				carol.Run("type EmailInput carol@example.com");
				carol.Run("type PasswordInput secretcarol");
				carol.Run("click LogInButton");
				// Entered by first log-in, the tutorial shows no BackButton, unlike entry from the
				// tutorial button below.
				Assert.DoesNotContain("BackButton", carol.Until(Caption("Tap the screen to shoot the target")));
				foreach (var next in new[] { "Tilt the phone to aim", "Move with the arrows", "Shoot the target", }) {
					Tap(carol);
					carol.Until(Caption(next));
				}
				Tap(carol);
				carol.Until(Caption("The clip is empty"));
				carol.Run("tilt -0.2");
				for (int bullet = 0; bullet < 6; bullet++)
					Tap(carol);
				carol.Until(Caption("The clip is full"));
				carol.Run("tilt -0.5");
				carol.Until(Caption("Now shoot the target again"));
				Tap(carol);
				carol.Until(Caption("Tap to throw a grenade"));
				Tap(carol);
				carol.Until(Caption("You are ready for the Saloon!"));
				carol.Until("NameLabel: carol");
				// Waits two seconds, so the check below shows the player stays in the Saloon.
				carol.Run("wait 2");
				Assert.Contains("scene: Saloon", carol.Run("show"));
			}
			// Logged in once: the Saloon was reached without a way back through the LogIn scene.
			lock (server.Sync)
			{
				// The user record now has FirstLogIn cleared and holds exactly one log-in.
				Assert.False(server.State.FindByName("carol").FirstLogIn);
				Assert.Single(server.State.FindByName("carol").LogIns);
			}
			server.Stop();
		}

		[Fact]
		public void BackFromTheTutorialButtonReturnsToTheSaloon()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "dave");
			using (var dave = new HostProcess(address))
			{
				dave.LogIn("dave");
				dave.Run("click TutorialButton");
				Assert.Contains("BackButton/Label: Back", dave.Until(Caption("Tap the screen to shoot the target")));
				dave.Run("click BackButton");
				dave.Until("NameLabel: dave");
			}
			server.Stop();
		}
	}
}
