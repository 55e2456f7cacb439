using System;
using System.Linq;
using System.Threading;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	/// <summary>The battle: alice challenges bob in the Saloon, then shoots him down, or bob throws
	/// his power-up and flees; both return to the Saloon and the server holds the outcome.</summary>
	public class BattleTests
	{
		static void Battle(Action<StandInServer> seed, Action<HostProcess, HostProcess> play, Action<PlayerInfo, PlayerInfo> check)
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			Accounts.Add(server, "bob");
			seed(server);
			using (var alice = new HostProcess(address))
			using (var bob = new HostProcess(address))
			{
				Challenge(alice, bob);
				play(alice, bob);
				alice.Until("scene: Saloon");
				bob.Until("scene: Saloon");
			}
			check(Accounts.Profile(server, "alice"), Accounts.Profile(server, "bob"));
			server.Stop();
		}

		/// <summary>Both log in, alice challenges bob, and the countdown runs on bob's screen.</summary>
		static void Challenge(HostProcess alice, HostProcess bob)
		{
			alice.LogIn("alice");
			bob.LogIn("bob");
			alice.Until("NameLabel: bob");
			alice.Run("wait 1.5");
			alice.Run("drag -20");
			alice.Run("wait 0.5");
			alice.Run("click SaloonManager");
			alice.Run("click ChallengeButton");
			bob.Until("CounterLabel: 2");
		}

		/// <summary>A tap at x, y (the power-up button is at 800, 120).</summary>
		static void Tap(HostProcess player, int x, int y, string wait)
		{
			player.Run("mouse " + x + " " + y + " down");
			player.Run("mouse " + x + " " + y + " up");
			player.Run("wait " + wait);
		}

		[Fact]
		public void ShotsLowerHealthOnBothHostsAndTheKillIsRecorded()
		{
			Battle(server => { }, (alice, bob) => {
				string shown;
				bool seenOnBoth = false;
				for (int i = 0; i < 40 && (shown = alice.Run("show")).Contains("scene: BattleScene"); i++) {
					if (!seenOnBoth && shown.Contains("EnemyHealthBar: 0.")) {
						bob.Until("PlayerHealthBar: 0.");
						seenOnBoth = true;
					}
					if (!shown.Contains("AmmoLabel: 0")) {
						Tap(alice, 100, 100, "0.42");
						continue;
					}
					alice.Run("tilt -0.2");
					for (int bullet = 0; bullet < 6; bullet++)
						Tap(alice, 100, 100, "0.35");
					alice.Run("tilt -0.5");
				}
				Assert.True(seenOnBoth);
			}, (alice, bob) => {
				Assert.Equal(new[] { 1, 0 }, new[] { alice.wins, alice.losses });
				Assert.True(alice.experience > 0 && alice.inventory.yellowCoins > 500);
				Assert.Equal(new[] { 0, 1 }, new[] { bob.wins, bob.losses });
				Assert.True(bob.inventory.yellowCoins < 500);
			});
		}

		/// <summary>alice's weapon power-up (Long Magazine) doubles her clip; the slipper hurts alice only, and
		/// bob's used hot item goes while his "None" power-up stays.</summary>
		[Fact]
		public void AThrownSlipperHitsTheEnemyAndTheChallengedPlayerFlees()
		{
			Battle(server => {
				var alice = Accounts.Profile(server, "alice");
				var bob = Accounts.Profile(server, "bob");
				alice.inventory.Equip(alice.inventory.BuyItemRedCoins(Store.GetInstance().FindSingleStoreItem(87)), null);
				bob.inventory.Equip(bob.inventory.BuyItemYellowCoins(Store.GetInstance().FindSingleStoreItem(99)), null);
				lock (server.Sync) {
					server.State.FindByName("alice").Profile = alice.ToJsonString();
					server.State.FindByName("bob").Profile = bob.ToJsonString();
				}
			}, (alice, bob) => {
				Assert.Contains("AmmoLabel: 12", alice.Run("show"));
				bob.Run("wait 2.5");
				Tap(bob, 800, 120, "3");
				alice.Until("PlayerHealthBar: 0.");
				var shown = bob.Run("show");
				Assert.Contains("PlayerHealthBar: 1", shown);
				Assert.Contains("EnemyHealthBar: 0.", shown);
				bob.Run("click FleeButton");
			}, (alice, bob) => {
				Assert.Equal(new[] { 1, 0, 0, 512 }, new[] { alice.wins, alice.losses, alice.experience, alice.inventory.yellowCoins });
				Assert.Equal(new[] { 0, 1, 0, 400 }, new[] { bob.wins, bob.losses, bob.experience, bob.inventory.yellowCoins });
				Assert.Null(bob.inventory.hotItem);
				Assert.Equal("None", bob.inventory.GetEquippedItem(StoreItemType.PowerUp)?.Name);
			});
		}

		/// <summary>bob flees and quits while the backend still holds both uploads, so his leaving reaches
		/// alice after his flee: her battle ends once, as the flee (no experience, so no level-up notifications).</summary>
		[Fact]
		public void AnEnemyWhoFleesAndQuitsEndsTheBattleOnce()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			Accounts.Add(server, "bob");
			using (var alice = new HostProcess(address))
			using (var bob = new HostProcess(address))
			{
				Challenge(alice, bob);
				lock (server.Sync)
				{
					bob.Run("click FleeButton");
					bob.Run("quit");
					while (server.State.Area<PhotonRelay>().Rooms.Values.Any(actors => actors.Contains("bob")))
						Thread.Sleep(100);
					alice.Run("wait 1");
				}
				alice.Until("scene: Saloon");
			}
			lock (server.Sync)
				Assert.Empty(Notifications.Of(server.State, server.State.FindByName("alice")));
			server.Stop();
		}
	}
}
