using System;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	/// <summary>Rewards: entering the Saloon, RewardsGiver pays the server's pending rewards.</summary>
	public class RewardsTests
	{
		[Fact]
		public void AThreeDayStreakGivesCoinsAndANotificationAndIsDeleted()
		{
			var server = new StandInServer();
			var address = server.Start();
			var user = Accounts.Add(server, "carol");
			user.LogIns.Add(DateTime.UtcNow.AddDays(-2));
			user.LogIns.Add(DateTime.UtcNow.AddDays(-1));
			using (var carol = new HostProcess(address))
			{
				carol.LogIn("carol");
				carol.Until("Grid/0: Congrats! You got 50 Yellow Coins, playing daily");
				carol.Run("click NotOffDragger");
				carol.Run("click 0");
				carol.Until("UI/Profile/YellowCoins: 550");
			}
			Assert.Equal(550, Accounts.Profile(server, "carol").inventory.yellowCoins);
			lock (server.Sync)
				Assert.Empty(Rewards.Of(server.State, user).Pending);
			server.Stop();
		}

		/// <summary>After days away the reward is a hot item: its notification offers it, and accepted it is equipped.</summary>
		[Fact]
		public void AComebackGivesAHotItemThatItsNotificationEquips()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "frank").LogIns.Add(DateTime.UtcNow.AddDays(-3));
			using (var frank = new HostProcess(address))
			{
				frank.LogIn("frank");
				frank.Until("Grid/0: We missed you the past few days! Here is a ");
				frank.Run("click NotOffDragger");
				frank.Run("click 0");
				frank.Until("HotItemDialog(Clone)/ItemName: ");
				frank.Run("click AcceptButton");
				for (int i = 0; i < 40 && Accounts.Profile(server, "frank").inventory.hotItem?.IsEquipped != true; i++)
					frank.Run("wait 0.25");
			}
			Assert.True(Accounts.Profile(server, "frank").inventory.hotItem.IsEquipped);
			server.Stop();
		}

		/// <summary>A reward earned while shopping (the page liked elsewhere) is paid on top of the
		/// Store's deferred upload on the way back, not over it.</summary>
		[Fact]
		public void ARewardEarnedInTheStoreKeepsTheStorePurchase()
		{
			var server = new StandInServer();
			server.Start();
			var user = Accounts.Add(server, "bob");
			var info = Accounts.Profile(server, "bob");
			info.level = 10;
			info.inventory.yellowCoins = 1000;
			user.Profile = info.ToJsonString();
			using (var bob = new HostProcess(server.Address))
			{
				bob.LogIn("bob");
				bob.Run("wait 1");
				bob.Run("click ShopButton");
				bob.Until("scene: Store");
				bob.Run("click CategorySelector/Next");
				bob.Run("click 00065");
				bob.Run("click YellowBuy");
				lock (server.Sync)
					server.State.Area<SocialState>().Accounts.Add(new SocialAccountRecord { Platform = "Facebook", Id = 1, User = user, Fan = true });
				bob.Run("click BackButton");
				// The server's invite request, fetched with the newer ones, comes first.
				bob.Until("Grid/1: Congrats! You got 100 Yellow Coins");
				bob.Run("wait 1");
			}
			var profile = Accounts.Profile(server, "bob");
			server.Stop();
			Assert.Equal(300, profile.inventory.yellowCoins);
			Assert.Equal("Big Muzzle", profile.inventory.GetEquippedItem(StoreItemType.Weapon).StoreItem.displayNameGUI);
		}
	}
}
