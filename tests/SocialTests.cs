/*
 * Checks social accounts against a StandInServer that each test starts, stopped in Dispose after
 * the in-process ServerHelper.Server logs out. One test signs up through a host process, and the
 * rest call the backend in this process. In those tests SignIn fetches a platform account, LogIn
 * asserts the session, and LinkFacebook gives alice a linked Facebook account beside a friend
 * record. Assertions read the server's SocialState to see what each call stored.
 */
using System;
using System.Linq;
using BackendService;
using Servers;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Social accounts: the LogIn scene's social sign-in as a player, the social backend calls in this process.</summary>
	public class SocialTests : IDisposable
	{
		readonly StandInServer server = new StandInServer();

		public void Dispose()
		{
			// Logs out the static in-process client first, so it holds no session from this test.
			ServerHelper.Server.LogOut();
			server.Stop();
		}

		SocialState Social { get { return server.State.Area<SocialState>(); } }

		[Fact]
		public void ANewInstagramAccountSignsUpWithItsNameAndLogsIn()
		{
			using (var player = new HostProcess(server.Start()))
			{
				player.Run("click InstagramButton");
				player.Run("click SocialLogInButton");
				player.Until("nicknameValue: InstagramUser1");
				player.Run("click submitBtn2");
				// Completion is judged on the server: under its lock, some session must belong to
				// the user named after the Instagram account.
				InProcess.Until(() => { lock (server.Sync) return server.Sessions.Any(s => s.User != null && s.User.UserName == "InstagramUser1"); });
			}
			lock (server.Sync)
				Assert.Equal("InstagramUser1", Social.Accounts.Single(a => a.Platform == "Instagram").User.UserName);
		}

		ISocialAccount SignIn(SocialService service)
		{
			// Runs the platform sign-in to its end; the account comes back through ReturnValue.
			var signIn = InProcess.Run(ServerHelper.Server.GetSocialAccount(service));
			Assert.Equal(OperationState.Success, signIn.OperationState);
			return (ISocialAccount)signIn.ReturnValue;
		}

		static void LogIn(Credentials credentials)
		{
			InProcess.LogIn(credentials);
			Assert.Equal(SessionStatus.LoggedIn, ServerHelper.Server.SessionStatus);
		}

		[Fact]
		public void ALinkedAccountLogsInAndAnotherIsLinkedToThePlayer()
		{
			InProcess.PointAt(server.Start());
			var instagram = SignIn(SocialService.Instagram);
			// A platform account not yet tied to a player is not ready to log in; it is signed up
			// first under its own social name.
			Assert.False(instagram.IsReadyToLogIn);
			var signUp = InProcess.Run(ServerHelper.Server.SignUpSocialAccount(instagram, new SignUpInfo { Username = instagram.SocialUsername }));
			LogIn(new Credentials((ISocialAccount)signUp.ReturnValue));
			ServerHelper.Server.LogOut();

			// After that sign-up, signing in to Instagram again finds it tied to a player, so it
			// logs in directly.
			instagram = SignIn(SocialService.Instagram);
			Assert.True(instagram.IsReadyToLogIn);
			LogIn(new Credentials(instagram));
			var twitter = SignIn(SocialService.Twitter);
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.LinkCurrentUserToSocialAccount(twitter)).OperationState);
			// GetMySocialAccount and HasSocial are read after RefreshMySocialAccounts, which
			// follows the link.
			InProcess.Run(ServerHelper.Server.RefreshMySocialAccounts());
			Assert.True(ServerHelper.Server.HasSocial);
			Assert.Equal(twitter.SocialUsername, ServerHelper.Server.GetMySocialAccount(SocialService.Twitter).SocialUsername);
			Assert.Equal(instagram.SocialUsername, ServerHelper.Server.GetMySocialAccount(SocialService.Instagram).SocialUsername);
			Assert.Null(ServerHelper.Server.GetMySocialAccount(SocialService.Facebook));
		}

		[Fact]
		public void AnAccountLinkedToAnotherPlayerIsNotLinkedAgain()
		{
			InProcess.PointAt(server.Start());
			Accounts.Add(server, "alice");
			Accounts.Add(server, "bob");
			LogIn(new Credentials("alice", "secretalice"));
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.LinkCurrentUserToSocialAccount(SignIn(SocialService.Twitter))).OperationState);
			ServerHelper.Server.LogOut();

			LogIn(new Credentials("bob", "secretbob"));
			var twitter = SignIn(SocialService.Twitter);
			// bob's Twitter sign-in returns the account alice linked, so it reads as ready to log
			// in, yet linking it to bob fails.
			Assert.True(twitter.IsReadyToLogIn);
			var link = InProcess.Run(ServerHelper.Server.LinkCurrentUserToSocialAccount(twitter));
			// The failure comes back in the operation's Exception rather than being thrown here.
			Assert.Equal("This Twitter account is already linked to a user.", link.Exception.Message);
		}

		[Fact]
		public void ATextIsSharedOnTheLinkedAccountsOnly()
		{
			InProcess.PointAt(server.Start());
			Accounts.Add(server, "alice");
			LogIn(new Credentials("alice", "secretalice"));
			Assert.Equal("No social account is linked to this user.", InProcess.Run(ServerHelper.Server.ShareOnSocial("hello")).Exception.Message);
			InProcess.Run(ServerHelper.Server.LinkCurrentUserToSocialAccount(SignIn(SocialService.Twitter)));
			Assert.Equal(OperationState.Success, InProcess.Run(ServerHelper.Server.ShareOnSocial("Level 2!", new byte[] { 1, 2 })).OperationState);
			// Only the text is stored as a post; the image bytes do not appear in Posts.
			Assert.Equal(new[] { "Level 2!" }, Social.Accounts.Single().Posts);
		}

		IFacebookAccount LinkFacebook()
		{
			InProcess.PointAt(server.Start());
			Accounts.Add(server, "alice");
			LogIn(new Credentials("alice", "secretalice"));
			// A second Facebook record, which FacebookFriendsComeWithTheirPictures expects as
			// alice's only friend.
			Social.Accounts.Add(new SocialAccountRecord { Platform = "Facebook", Id = 7, Name = "Friend Seven" });
			InProcess.Run(ServerHelper.Server.LinkCurrentUserToSocialAccount(SignIn(SocialService.Facebook)));
			InProcess.Run(ServerHelper.Server.RefreshMySocialAccounts());
			return (IFacebookAccount)ServerHelper.Server.GetMySocialAccount(SocialService.Facebook);
		}

		[Fact]
		public void TheFacebookPageIsLikedInTheBrowserAndFriendsAreInvited()
		{
			var facebook = LinkFacebook();
			Assert.True((bool)InProcess.Run(facebook.LikeFacebookPage()).ReturnValue);
			// The server sees the like and the invites as the Fan flag and the FriendsInvited
			// count on the record carrying alice's Facebook name.
			Assert.True(Social.Accounts.Single(a => a.Name == facebook.SocialUsername).Fan);
			Assert.True((bool)InProcess.Run(facebook.InviteFriends()).ReturnValue);
			Assert.Equal(1, Social.Accounts.Single(a => a.Name == facebook.SocialUsername).FriendsInvited);
		}

		[Fact]
		public void FacebookFriendsComeWithTheirPictures()
		{
			var friends = ((System.Collections.Generic.IEnumerable<ISocialFriend>)InProcess.Run(LinkFacebook().GetFriends()).ReturnValue).ToList();
			Assert.Equal("Friend Seven", friends.Single().Name);
			var picture = (Texture2D)InProcess.Run(friends.Single().ReceivePicture()).ReturnValue;
			Assert.Equal(50, picture.width);
		}
	}
}
