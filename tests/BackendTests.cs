using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using BackendService;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	/// <summary>The backend calls, through ServerHelper.Server as the game makes them, in this process.</summary>
	public class BackendTests : IDisposable
	{
		/// <summary>
		/// One server per test instance; its Sessions and State are read directly to see what
		/// actually reached it.
		/// </summary>
		readonly StandInServer server = new StandInServer();

		public BackendTests()
		{
			InProcess.PointAt(server.Start());
			Accounts.Add(server, "alice");
		}

		public void Dispose()
		{
			// Logging out while the server is still running ends the session cleanly, since the
			// next test uses the same static ServerHelper.Server.
			ServerHelper.Server.LogOut();
			server.Stop();
		}

		[Fact]
		public void LogInTakesTheRightPasswordOnlyAndLogOutEndsTheSession()
		{
			InProcess.LogIn(new Credentials("alice@example.com", "wrong"));
			Assert.Equal(SessionStatus.NotLoggedIn, ServerHelper.Server.SessionStatus);
			Assert.Equal("Wrong e-mail, user name or password.", ServerHelper.Server.LogInException.Message);

			InProcess.LogIn(new Credentials("alice@example.com", "secretalice"));
			Assert.Equal(SessionStatus.LoggedIn, ServerHelper.Server.SessionStatus);
			Assert.Equal("alice", (string)ServerHelper.Server.CurrentUserInfo.Username);
			Assert.Equal(500, ServerHelper.Server.CurrentUserInfo.PlayerInfo.inventory.yellowCoins);

			ServerHelper.Server.LogOut();
			Assert.Equal(SessionStatus.NotLoggedIn, ServerHelper.Server.SessionStatus);
			// The client's status changes at once, but the server drops the session
			// asynchronously, so its session count is polled.
			InProcess.Until(() => server.Sessions.Count == 0);
		}

		[Fact]
		public void ADroppedSocketReconnectsAndAuthenticatesAgain()
		{
			InProcess.LogIn(new Credentials("alice", "secretalice"));
			// Single also asserts that exactly one session exists before the socket is dropped.
			var first = server.Sessions.Single();
			first.Close();
			// Only a new session that has a User passes, so a reconnect that skipped
			// authentication would not; the wait is given the longer limit of 30.
			InProcess.Until(() => server.Sessions.Any(s => s != first && s.User != null), 30);
			Assert.Equal(SessionStatus.LoggedIn, ServerHelper.Server.SessionStatus);
		}

		[Fact]
		public void AnUploadedProfileComesBackWhenTheUserIsLookedUp()
		{
			InProcess.LogIn(new Credentials("alice", "secretalice"));
			var info = ServerHelper.Server.CurrentUserInfo.PlayerInfo;
			info.inventory.yellowCoins = 1000;
			// Buying with yellow coins and equipping the weapon changes only the local profile
			// until SetPlayerInfo uploads it.
			info.inventory.Equip(info.inventory.BuyItemYellowCoins(Store.GetInstance().FindSingleStoreItemByGuiName("Big Muzzle")), null);
			int coins = info.inventory.yellowCoins;
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.SetPlayerInfo(info)).OperationState);

			// The name is looked up in upper case, so the match must ignore case.
			var found = (UserInfo)InProcess.Run(ServerHelper.Server.FindUserByUsername("ALICE")).ReturnValue;
			// Coins are read after the purchase, 1000 down to 200, and the looked-up profile must
			// carry that same count.
			Assert.Equal(200, coins);
			Assert.Equal(coins, found.PlayerInfo.inventory.yellowCoins);
			Assert.Equal("Big Muzzle", found.PlayerInfo.inventory.GetEquippedItem(StoreItemType.Weapon).StoreItem.displayNameGUI);
			Assert.Null(InProcess.Run(ServerHelper.Server.FindUserByEmail("nobody@example.com")).ReturnValue);
		}

		[Fact]
		public void AStatusChangeReachesASubscriberAlsoAfterAReconnectAndMyStatusIsSentAfterALogInAgain()
		{
			Accounts.Add(server, "bob");
			InProcess.LogIn(new Credentials("alice", "secretalice"));
			var bob = new UserInfo { Username = "bob" };
			// A UserInfo built from a name alone is enough to ask for a player's status; bob
			// starts Offline.
			InProcess.Until(() => bob.GetStatus() == PlayerStatus.Offline);
			// A second game process logs bob in, so his status change is pushed to this client.
			using (var player = new HostProcess(server.Address))
			{
				player.Run("type EmailInput bob");
				player.Run("type PasswordInput secretbob");
				player.Run("click LogInButton");
				InProcess.Until(() => bob.GetStatus() == PlayerStatus.InSaloon);
				var first = server.Sessions.Single(s => s.User?.UserName == "alice");
				// Dropping alice's socket while she is subscribed checks that the subscription
				// survives the reconnect: bob's going Offline after his process closes must still
				// arrive.
				first.Close();
				InProcess.Until(() => server.Sessions.Any(s => s != first && s.User?.UserName == "alice"), 30);
			}
			InProcess.Until(() => bob.GetStatus() == PlayerStatus.Offline);

			// The server must show the status set here, show Offline after LogOut, and receive the
			// status again after the next log-in.
			ServerHelper.Server.MyStatus = PlayerStatus.InSaloon;
			InProcess.Until(() => server.State.FindByName("alice").Status == Statuses.InSaloon);
			ServerHelper.Server.LogOut();
			InProcess.Until(() => server.State.FindByName("alice").Status == Statuses.Offline);
			InProcess.LogIn(new Credentials("alice", "secretalice"));
			ServerHelper.Server.MyStatus = PlayerStatus.InSaloon;
			InProcess.Until(() => server.State.FindByName("alice").Status == Statuses.InSaloon);
		}

		[Fact]
		public void SignUpAndTheOtherCallsWithNoScreenReachTheServer()
		{
			var info = new SignUpInfo { Username = "carol", EMail = "carol@example.com", Password = "pw", Gender = BackendService.Gender.Female, CharacterName = "carol", BirthDate = new DateTime(2000, 1, 2) };
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.SignUp(info)).OperationState);
			// Signing up a second time with the same details fails.
			Assert.Equal(OperationState.Fail, InProcess.Run(ServerHelper.Server.SignUp(info)).OperationState);
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.ResetPassword("carol@example.com")).OperationState);
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.ResendVerificationEmail("carol", "pw")).OperationState);
			Assert.Equal(VersionStatus.Latest, InProcess.Run(ServerHelper.Server.CheckForUpdates()).ReturnValue);
			var png = (byte[])InProcess.Run(ServerHelper.Server.TakeScreenshot()).ReturnValue;
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));

			InProcess.LogIn(new Credentials("carol", "pw"));
			// A new account reports FirstLogIn until SetFirstLogIn(false) clears it on the server.
			Assert.True(ServerHelper.Server.CurrentUserInfo.FirstLogIn);
			InProcess.Run(ServerHelper.Server.SetFirstLogIn(false));
			Assert.False(server.State.FindByName("carol").FirstLogIn);
		}

		[Fact]
		public void ADeviceWithAnotherCalendarSendsAndReadsGregorianDates()
		{
			var culture = Thread.CurrentThread.CurrentCulture;
			// th-TH uses the Thai Buddhist calendar by default, so a date formatted with the
			// current culture would not show the year 2000.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
			try
			{
				var info = new SignUpInfo { Username = "carol", EMail = "carol@example.com", Password = "pw", CharacterName = "carol", BirthDate = new DateTime(2000, 1, 2) };
				Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.SignUp(info)).OperationState);
				// The server must store the birth date in Gregorian form even though the device
				// culture is Thai.
				Assert.Equal("2000-01-02", server.State.FindByName("carol").BirthDate);
				InProcess.LogIn(new Credentials("carol", "pw"));
				Assert.Equal(new DateTime(2000, 1, 2), ServerHelper.Server.CurrentUserInfo.BirthDate);
				// The server's clock is read in the Gregorian calendar too: the offset is a time zone's.
				Assert.InRange(BackendService.Implementation.Server.ServerSingleton.TimeOffset, -14, 14);
			}
			finally
			{
				// Restores the culture even when an assertion fails, so it cannot leak into later
				// tests.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ALogInFailsWhenTheProfileCannotBeFetched()
		{
			// The password is taken, but the profile comes later than the game waits for a reply.
			server.OnOrder("usr/gtUInf", call => { Thread.Sleep(4000); return Codes.NotFound; }, anonymous: true);
			InProcess.LogIn(new Credentials("alice", "secretalice"));
			// The password was accepted, but because the profile fetch stalls, the client still
			// reports the log-in as failed.
			Assert.Equal(SessionStatus.NotLoggedIn, ServerHelper.Server.SessionStatus);
			Assert.Equal("Error Receiving Response!", ServerHelper.Server.LogInException.Message);
		}
	}
}
