using System;
using System.Threading;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	public class DevScenesTests
	{
		[Fact]
		public void CoroutinesTestLogsAThenAiAndTheStopperEndsTheChain()
		{
			var server = new StandInServer();
			using (var player = new HostProcess(server.Start()))
			{
				player.Run("scene CoroutinesTest");
				player.Run("frames 5");
				var log = player.Run("show");
				// Carriage returns are removed so the expected log matches whatever line ending is
				// used.
				Assert.Contains("log: a\nlog: ai\n", log.Replace("\r", ""));
				// Neither aix nor b may appear, so the chain must stop after ai.
				Assert.DoesNotContain("log: aix", log);
				Assert.DoesNotContain("log: b\n", log);
			}
			server.Stop();
		}

		[Fact]
		public void ChatTestSceneCreatesAnAccountLogsInAndTheStatusPopupSetsTheStatus()
		{
			var server = new StandInServer();
			var address = server.Start();
			using (var player = new HostProcess(address))
			{
				player.Run("scene Controller");
				player.Run("click CreateAccountButton");
				player.Run("type UsernameInput alice");
				player.Run("type NewPasswordInput secretalice");
				player.Run("type EMailInput alice@example.com");
				player.Run("type MobileInput 5550100");
				player.Run("type BirthDateInput 2000-01-02");
				player.Run("click CreateButton");
				player.Until("CreateButton/Label: Done Sucessfully!");
				player.Until("LogInButton/Label: Login");
				Assert.Equal(12, Accounts.Profile(server, "alice").level);
				player.Run("type EmailInput alice");
				player.Run("type PasswordInput secretalice");
				player.Run("click LogInButton");
				Assert.Contains("log: Logged In!", player.Until("gui button: New Group Chat..."));
				player.Run("type StatusPopup Status: In Battle");
				// Polls every 50 ms and fails after 10 seconds, naming the status the server still
				// holds.
				for (var start = DateTime.Now; Status(server) != Statuses.InBattle; Thread.Sleep(50))
					Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(10), "status stayed " + Status(server));
			}
			server.Stop();
		}

		static string Status(StandInServer server)
		{
			// State is read under server.Sync.
			lock (server.Sync)
				return server.State.FindByName("alice").Status;
		}
	}
}
