using BackendService;
using Servers;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StoreTests
	{
		/// <summary>A player in the Store, logged in with the given level and yellow coins.</summary>
		static HostProcess InStore(StandInServer server, string name, int level, int yellowCoins)
		{
			var user = Accounts.Add(server, name);
			var info = Accounts.Profile(server, name);
			info.level = level;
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
