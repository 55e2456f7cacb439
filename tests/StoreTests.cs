using System;
using System.Linq;
using BackendService;
using Servers;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StoreTests
	{
		/// <summary>A player in the Store, logged in with the given level and yellow coins (and what else the
		/// outfit step gives the inventory).</summary>
		static HostProcess InStore(StandInServer server, string name, int level, int yellowCoins, Action<Inventory> outfit = null)
		{
			var user = Accounts.Add(server, name);
			var info = Accounts.Profile(server, name);
			info.level = level;
			if (outfit != null)
				outfit(info.inventory);
			info.inventory.yellowCoins = yellowCoins;
			user.Profile = info.ToJsonString();
			var player = new HostProcess(server.Address);
			player.LogIn(name);
			player.Run("scene Store");
			return player;
		}

		/// <summary>Lets the game run until the server holds the user's profile with that many yellow coins.</summary>
		static void UntilUploaded(HostProcess player, StandInServer server, string name, int yellowCoins)
		{
			for (int i = 0; i < 80 && Accounts.Profile(server, name).inventory.yellowCoins != yellowCoins; i++)
				player.Run("wait 0.25");
		}

		[Fact]
		public void AWeaponBoughtWithYellowCoinsIsEquippedAndUploadedOnTheWayBack()
		{
			var server = new StandInServer();
			server.Start();
			using (var player = InStore(server, "bob", 10, 1000))
			{
				player.Run("click CategorySelector/Next");
				player.Run("click 00065");
				player.Run("click YellowBuy");
				Assert.Contains("YellowCoinsLegend: 200", player.Run("show"));
				player.Run("click 00066");
				Assert.DoesNotContain("Buy with", player.Run("show"));
				player.Run("click BackButton");
				UntilUploaded(player, server, "bob", 200);
			}
			var weapon = Accounts.Profile(server, "bob").inventory.GetEquippedItem(StoreItemType.Weapon);
			server.Stop();
			Assert.Equal("Big Muzzle", weapon.StoreItem.displayNameGUI);
		}

		[Fact]
		public void TheUnpaidInAppStoreCancelsAndStorePurchasesSurviveTheTrip()
		{
			var server = new StandInServer();
			server.Start();
			using (var player = InStore(server, "eve", 2, 500))
			{
				player.Run("click 00023");
				player.Run("click YellowBuy");
				player.Run("click IapStoreButton");
				UntilUploaded(player, server, "eve", 400);
				Assert.Contains("Offers/002/Caption: 9 RED COINS", player.Until("Offers/002/Cost: 3.99$"));
				player.Run("click 002");
				player.Until("Purchase cancelled");
				player.Run("click BackButton");
				player.Run("frames 2");
				var shown = player.Run("show");
				Assert.Contains("YellowCoinsLegend: 400", shown);
				Assert.Contains("RedCoinsLegend: 2", shown);
				Assert.DoesNotContain("00023/YellowPrice", shown);
			}
			server.Stop();
		}

		static bool Shown(PlayerInfo info, string name)
		{
			return info.inventory.Items.Single(i => i.Name == name).Visible;
		}

		/// <summary>A power-up bought while a hot item of its style is held still covers that style.</summary>
		[Fact]
		public void BootsBoughtWhileHotBootsAreHeldCoverTheShoes()
		{
			var server = new StandInServer();
			server.Start();
			using (var player = InStore(server, "finn", 3, 1000, inventory => inventory.BuyItemYellowCoins(Store.GetInstance().FindStoreItem(95))))
			{
				player.Run("click CategorySelector/Next");
				player.Run("click CategorySelector/Next");
				player.Run("click 00073");
				player.Run("click YellowBuy");
				player.Run("click BackButton");
				UntilUploaded(player, server, "finn", 700);
			}
			var info = Accounts.Profile(server, "finn");
			server.Stop();
			Assert.True(Shown(info, "Speed Boots"));
			Assert.False(Shown(info, "Casual Shoes"));
		}

		/// <summary>The stored profile after the player, dressed by the outfit step, buys a power-up in the
		/// Store and goes back, so the Store's fixer rules have run on the outfit.</summary>
		static PlayerInfo AfterAPowerUpIsBought(string name, Action<Inventory> outfit)
		{
			var server = new StandInServer();
			server.Start();
			using (var player = InStore(server, name, 4, 1000, outfit))
			{
				player.Run("click OptionSelector/Next");
				player.Run("click OptionSelector/Next");
				player.Run("click 00026");
				player.Run("click YellowBuy");
				player.Run("click BackButton");
				UntilUploaded(player, server, name, 880);
			}
			var info = Accounts.Profile(server, name);
			server.Stop();
			return info;
		}

		/// <summary>A body belt left over with no belt-mounted item shown is dropped, and the worn power-up
		/// stays; a worn hot helmet hides the hair, though a helmet that is not worn comes first.</summary>
		[Fact]
		public void TheFixerDropsALeftoverBeltAndFollowsTheWornHelmet()
		{
			var info = AfterAPowerUpIsBought("kim", inventory => {
				inventory.BuyItemYellowCoins(Store.GetInstance().FindStoreItem(60));
				inventory.Equip(inventory.BuyItemYellowCoins(Store.GetInstance().FindStoreItem(73)), null);
			});
			Assert.False(info.inventory.HasItem(Store.GetInstance().FindStoreItem(60)));
			Assert.Equal("Speed Boots", info.inventory.GetEquippedItem(StoreItemType.PowerUp)?.Name);
			info = AfterAPowerUpIsBought("gina", inventory => {
				inventory.BuyItemYellowCoins(Store.GetInstance().FindStoreItem(85));
				inventory.Equip(inventory.BuyItemYellowCoins(Store.GetInstance().FindStoreItem(100)), null);
				inventory.hotItem.SetVisible(true, null);
			});
			Assert.False(Shown(info, "Short Hair"));
		}

		/// <summary>The Store opened in-process on a catalogue whose Energy Drink costs one red coin and no
		/// yellow: the Store grants it only when it costs nothing at all.</summary>
		[Fact]
		public void AnItemPricedOnlyInRedCoinsIsNotGrantedForFree()
		{
			var server = new StandInServer();
			InProcess.PointAt(server.Start());
			Accounts.Add(server, "hank");
			InProcess.LogIn(new Credentials("hank", "secrethank"));
			try
			{
				InProcess.LoadScene("Store");
				var drink = Store.GetInstance().FindStoreItem(102);
				drink.yellowGoldPrice = 0;
				EnginePlayer.RunFrame();
				var before = InfoHolder.GetPlayerInfo();
				UICamera.Click(GameObject.Find("Store/IapStoreButton"));
				InProcess.Until(() => InfoHolder.GetPlayerInfo() != before);
				Assert.False(InfoHolder.GetPlayerInfo().inventory.HasItem(drink));
			}
			finally
			{
				ServerHelper.Server.LogOut();
				server.Stop();
			}
		}

		/// <summary>The Store's upload on the way to the in-app store waits on the server while the player
		/// goes back, buys and goes again: the second upload follows the first.</summary>
		[Fact]
		public void AStoreUploadAskedForWhileAnotherRunsIsSentAfterIt()
		{
			var server = new StandInServer();
			InProcess.PointAt(server.Start());
			var user = Accounts.Add(server, "ivy");
			var info = Accounts.Profile(server, "ivy");
			info.level = 2;
			user.Profile = info.ToJsonString();
			InProcess.LogIn(new Credentials("ivy", "secretivy"));
			try
			{
				InProcess.LoadScene("Store");
				EnginePlayer.RunFrame();
				lock (server.Sync)
				{
					UICamera.Click(GameObject.Find("Store/IapStoreButton"));
					InProcess.Until(() => InfoHolder.IsAlreadyUploading());
					UICamera.Click(GameObject.Find("StoreIap/BackButton"));
					InProcess.Until(() => GameObject.Find("Store/LongItemSelector/Panel/Grid/00023") != null);
					UICamera.Click(GameObject.Find("Store/LongItemSelector/Panel/Grid/00023"));
					UICamera.Click(GameObject.Find("Store/YellowBuy"));
					UICamera.Click(GameObject.Find("Store/IapStoreButton"));
					for (int i = 0; i < 5; i++)
						EnginePlayer.RunFrame();
				}
				InProcess.Until(() => Accounts.Profile(server, "ivy").inventory.yellowCoins == 400);
			}
			finally
			{
				ServerHelper.Server.LogOut();
				server.Stop();
			}
		}

		/// <summary>Logged in by the chat test scene, which holds no player info, the Store's uploads go
		/// through one after the other.</summary>
		[Fact]
		public void StoreUploadsGoThroughWhenNoPlayerInfoIsHeld()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "jack");
			using (var player = new HostProcess(address))
			{
				player.Run("scene Controller");
				player.Run("type EmailInput jack");
				player.Run("type PasswordInput secretjack");
				player.Run("click LogInButton");
				player.Until("gui button: New Group Chat...");
				player.Run("scene Store");
				player.Run("click IapStoreButton");
				UntilUploaded(player, server, "jack", 100000);
				player.Run("click BackButton");
				player.Run("frames 2");
				player.Run("click 00023");
				player.Run("click YellowBuy");
				player.Run("click IapStoreButton");
				UntilUploaded(player, server, "jack", 99900);
			}
			var coins = Accounts.Profile(server, "jack").inventory.yellowCoins;
			server.Stop();
			Assert.Equal(99900, coins);
		}

		[Fact]
		public void APaidPackCreditsItsRedCoinsAndUploadsThem()
		{
			var server = new StandInServer();
			InProcess.PointAt(server.Start());
			Accounts.Add(server, "carol");
			InProcess.LogIn(new Credentials("carol", "secretcarol"));
			InProcess.LoadScene("StoreIap");
			Unibiller.PaidInTests = true;
			try
			{
				EnginePlayer.RunFrame();
				UICamera.Click(GameObject.Find("StoreIap/Offers/002"));
				InProcess.Until(() => InfoHolder.GetPlayerInfo().inventory.redCoins == 11);
				Assert.Equal(11, Accounts.Profile(server, "carol").inventory.redCoins);
				Assert.Equal(0, Unibiller.GetCurrencyBalance("com.alvedor.desertstorm.redcoin"));
			}
			finally
			{
				Unibiller.PaidInTests = false;
				ServerHelper.Server.LogOut();
				server.Stop();
			}
		}
	}
}
