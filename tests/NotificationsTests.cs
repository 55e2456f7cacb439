using System;
using System.Linq;
using BackendService;
using Servers;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Notifications: the Saloon's panel shows the server's notifications and acts on a click.</summary>
	public class NotificationsTests
	{
		[Fact]
		public void AStoreItemNotificationOpensTheStoreOnItAndSeeMoreAddsOlderOnes()
		{
			var server = new StandInServer();
			var address = server.Start();
			var user = Accounts.Add(server, "dave");
			var day = DateTime.UtcNow.AddDays(-1);
			Notifications.Add(server, user, "cst", "Sunglasses", day.AddHours(-1));
			foreach (var name in new[] { "Magnum", "Rocket Launcher", "Big Muzzle" })
				Notifications.Add(server, user, "wpn", name, day = day.AddMinutes(1));
			using (var dave = new HostProcess(address))
			{
				dave.LogIn("dave");
				Assert.DoesNotContain("Sunglasses", dave.Until("Grid/0: Big Muzzle is now available at the store"));
				dave.Run("click NotOffDragger");
				dave.Run("click zMore");
				dave.Until("Grid/3: Sunglasses is now available at the store");
				dave.Run("click 0");
				dave.Run("frames 2");
				Assert.Contains("ItemDescription/Panel/Label: Slow, and it hurts.", dave.Until("scene: Store"));
			}
			lock (server.Sync)
				Assert.True(Notifications.Of(server.State, user).Single(n => n.Data == "Big Muzzle").Seen);
			server.Stop();
		}

		/// <summary>"See more" asks for the count it is given; a page that ends the list also fetches those newer
		/// than its last, so one whose push was lost while the socket was down shows too.</summary>
		[Fact]
		public void OlderPagesTakeTheirCountAndBringNewerOnesThatWereMissed()
		{
			var server = new StandInServer();
			InProcess.PointAt(server.Start());
			var user = Accounts.Add(server, "gail");
			var at = DateTime.UtcNow.AddDays(-1);
			for (int i = 0; i < 10; i++)
				Notifications.Add(server, user, "rwd", "old " + i, at = at.AddMinutes(1));
			try
			{
				InProcess.LogIn(new Credentials("gail", "secretgail"));
				var held = ServerHelper.NotificationServer.Notifications;
				InProcess.Until(() => held.Count == 3);
				InProcess.Run(ServerHelper.NotificationServer.GetOlderNotifications(5));
				Assert.Equal(8, held.Count);

				var first = server.Sessions.Single();
				first.Close();
				InProcess.Until(() => !server.Sessions.Contains(first));
				Notifications.Add(server, user, "rwd", "missed", DateTime.UtcNow);
				InProcess.Until(() => server.Sessions.Any(s => s.User == user), 30);
				InProcess.Run(ServerHelper.NotificationServer.GetOlderNotifications(3));
				InProcess.Until(() => held.Any(n => n.RewardNotificationText == "missed"));
			}
			finally
			{
				ServerHelper.Server.LogOut();
				server.Stop();
			}
		}

		/// <summary>The shown label whose text passes the test, or null.</summary>
		static GameObject Label(Func<string, bool> text)
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().FirstOrDefault(l => text(l.text))?.gameObject;
		}

		/// <summary>A Facebook-like request: clicked, the page is liked in the browser out of the app and
		/// the like's reward is paid (this process plays; the Saloon needs a linked Facebook account).</summary>
		[Fact]
		public void AFacebookLikeRequestLikesThePageOutOfTheAppAndPaysItsReward()
		{
			var server = new StandInServer();
			InProcess.PointAt(server.Start());
			var user = Accounts.Add(server, "erin");
			try
			{
				InProcess.LogIn(new Credentials("erin", "secreterin"));
				var signIn = InProcess.Run(ServerHelper.Server.GetSocialAccount(SocialService.Facebook));
				InProcess.Run(ServerHelper.Server.LinkCurrentUserToSocialAccount((ISocialAccount)signIn.ReturnValue));
				ServerHelper.Server.LogOut();
				InProcess.LogIn(new Credentials("erin", "secreterin"));
				InProcess.LoadScene("Saloon", online: true);
				GameObject row = null;
				InProcess.Until(() => (row = Label(t => t.StartsWith("Like our facebook page"))) != null);
				UICamera.Click(row);
				InProcess.Until(() => Application.loadedLevelName == "OutOfAppOperation");
				InProcess.Until(() => Accounts.Profile(server, "erin").inventory.yellowCoins == 600, 30);
				InProcess.Until(() => Application.loadedLevelName == "Saloon" && Label(t => t.EndsWith("liked our page on Facebook")) != null);
				lock (server.Sync)
					Assert.True(Notifications.Of(server.State, user).Single(n => n.Type == "fbL").Seen);
			}
			finally
			{
				PhotonSingleton<CloudConnect>.Instance.Disconnect();
				ServerHelper.Server.LogOut();
				server.Stop();
			}
		}
	}
}
