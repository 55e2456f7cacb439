/*
 * Drives the Saloon through host processes against a StandInServer. Single-player tests check
 * log-in, the relay room and saved credentials. The TwoPlayers helpers log alice and bob in, wait
 * until each sees the other, and hand both processes and the server to the test body. They then
 * dispose the processes and stop the server. The last test instead runs in-process an Operation
 * that finishes in its first step.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using BackendService;
using BackendService.Implementation;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	/// <summary>The Saloon: log-in into it and logout, two players' characters and profiles,
	/// public chat and the challenge, each player a host process.</summary>
	public class SaloonTests
	{
		/// <summary>
		/// Builds the name label that `show` prints for a level-1 player; "\\n" is a backslash and
		/// an n, matched as text.
		/// </summary>
		static string Label(string name) { return "NameLabel: " + name + "\\nLvl.1"; }

		static void TwoPlayers(Action<HostProcess, HostProcess> play)
		{
			TwoPlayers((alice, bob, server) => play(alice, bob));
		}

		/// <summary>alice and bob in the Saloon, each seeing the other, bodies laid out.</summary>
		static void TwoPlayers(Action<HostProcess, HostProcess, StandInServer> play)
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			Accounts.Add(server, "bob");
			using (var alice = new HostProcess(address))
			using (var bob = new HostProcess(address))
			{
				alice.LogIn("alice");
				bob.LogIn("bob");
				// Each player waits for the other's label, so both bodies exist on both sides
				// before play starts; alice then runs 1.5 s more.
				alice.Until(Label("bob"));
				bob.Until(Label("alice"));
				alice.Run("wait 1.5");
				play(alice, bob, server);
			}
			server.Stop();
		}

		[Fact]
		public void LogInLoadsTheSaloonAndTheRoomAndSavedCredentialsLogInAgain()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			var prefs = Path.GetTempFileName() + ".json";
			// Polled, because the relay room is joined some time after the Saloon label appears.
			Func<bool> inRoom = () => server.State.Area<PhotonRelay>().Rooms.Values.Any(a => a.Contains("alice"));
			using (var alice = new HostProcess(address, prefs))
			{
				alice.LogIn("alice");
				for (int i = 0; i < 40 && !inRoom(); i++)
					alice.Run("wait 0.25");
				Assert.True(inRoom());
			}
			// This process is never told to log in, so it can reach the Saloon only through the
			// credentials the first one saved in the prefs file.
			using (var again = new HostProcess(address, prefs))
				again.Until(Label("alice"));
			server.Stop();
		}

		[Fact]
		public void LogoutClearsTheSavedCredentialsAndReturnsToLogIn()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			var prefs = Path.GetTempFileName() + ".json";
			using (var alice = new HostProcess(address, prefs))
			{
				alice.LogIn("alice");
				// The prefs file is read directly: it holds credentials after log-in and must lose
				// them after the confirmed logout.
				Assert.Contains("Credentials", File.ReadAllText(prefs));
				alice.Run("click LogoutButton");
				alice.Run("click ConfirmButton");
				alice.Until("scene: LogIn");
				Assert.DoesNotContain("Credentials", File.ReadAllText(prefs));
			}
			server.Stop();
		}

		[Fact]
		public void EachPlayerSeesBothAndATapOpensAProfile()
		{
			TwoPlayers((alice, bob) => {
				alice.Run("click SaloonManager");
				var own = alice.Run("show");
				Assert.Contains("UI/Profile/YellowCoins: 500", own);
				Assert.Contains("UI/Profile/Exp/Text: 0/4", own);
				alice.Run("click CloseButton");
				alice.Run("drag -20");
				alice.Run("wait 0.5");
				alice.Run("click SaloonManager");
				var other = alice.Run("show");
				Assert.Contains("UI/Profile/Name: bob", other);
				Assert.DoesNotContain("UI/Profile/Exp", other);
			});
		}

		[Fact]
		public void AChatLineReachesTheOtherPlayer()
		{
			TwoPlayers((alice, bob) => {
				alice.Run("type ChatInput hello bob\\n");
				bob.Until("puLabel: [FF0000]alice: hello bob[-]");
			});
		}

		[Fact]
		public void AChallengeTakesBothPlayersToTheBattle()
		{
			TwoPlayers((alice, bob) => {
				alice.Run("drag -20");
				alice.Run("wait 0.5");
				alice.Run("click SaloonManager");
				alice.Run("click ChallengeButton");
				alice.Until("scene: BattleScene");
				bob.Until("scene: BattleScene");
			});
		}

		/// <summary>bob back from Help: alice rebuilds his body, and until his profile comes (the backend
		/// held here) he has none; swipes either way pass him over.</summary>
		[Fact]
		public void SwipesWhileTheOtherBodyIsRebuiltThrowNothing()
		{
			TwoPlayers((alice, bob, server) => {
				alice.Run("drag -20");
				alice.Run("wait 0.5");
				bob.Run("click HelpButton");
				bob.Until("scene: Options");
				// Holding the server lock stalls the backend, so bob's profile cannot arrive while
				// alice's copy of his body is rebuilt, and the swipes below meet a body with no
				// profile.
				lock (server.Sync)
				{
					bob.Run("click CloseButton");
					// At most 40 rounds of 0.25 s until bob's label leaves alice's screen.
					for (int i = 0; i < 40 && alice.Run("show").Contains(Label("bob")); i++)
						alice.Run("wait 0.25");
					Assert.DoesNotContain(Label("bob"), alice.Run("show"));
					alice.Run("drag 20");
					alice.Run("drag -20");
					alice.Run("wait 0.25");
					// Log keeps only the last 40 lines of the host's standard error, enough to
					// catch an exception from the swipes just made.
					Assert.DoesNotContain("NullReferenceException", alice.Log);
				}
			});
		}

		class EndsAtOnce : Operation
		{
			protected override IEnumerator MainRoutine()
			{
				FinalizeExecution(OperationState.Success);
				yield break;
			}
		}

		/// <summary>A reply can come before the first step of an order ends (a local server): the
		/// operation must still end Success, not wait for ever.</summary>
		[Fact]
		public void AnOperationThatEndsInItsFirstStepEndsSuccess()
		{
			Assert.NotNull(ServerHelper.Server);
			var operation = new EndsAtOnce();
			operation.Start();
			// Checked right after Start, with no frames run, so the state must already be Success.
			Assert.Equal(OperationState.Success, operation.OperationState);
		}
	}
}
