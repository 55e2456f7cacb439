/*
 * Checks the Saloon friends panel in a separate game process: search, the found player's preview,
 * closing the panel, and invites by e-mail. OnMoreScreen gives each test a fresh server with two
 * accounts. It logs alice in and opens the panel's more screen before running the test's steps,
 * then stops the server once the process is disposed.
 */
using System;
using System.Linq;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	/// <summary>The Saloon's friends panel: search, the found player's preview, invite by e-mail.</summary>
	public class FriendsTests
	{
		/// <summary>alice in the Saloon (bob has an account), on the friends panel's more screen, then play.</summary>
		static void OnMoreScreen(Action<HostProcess, StandInServer> play)
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			Accounts.Add(server, "bob");
			using (var alice = new HostProcess(address))
			{
				alice.LogIn("alice");
				alice.Run("click FriendsButton");
				alice.Run("click SortByStatusButton");
				alice.Run("click MoreButton");
				// The server is passed to the steps so they can inspect its state under
				// server.Sync.
				play(alice, server);
			}
			server.Stop();
		}

		[Fact]
		public void AFoundPlayersRowBuildsThePreviewAndThePanelStillCloses()
		{
			OnMoreScreen((alice, server) => {
				alice.Run("click SearchButton");
				alice.Run("type SearchInput bob");
				alice.Run("click FindButton");
				alice.Until("SearchPanel/Result/Label: bob");
				alice.Run("click Result");
				alice.Until("NameLabel: bob");
				// Three clicks on the close button must succeed; a fourth throws because no such
				// button is left to click.
				for (int i = 0; i < 3; i++)
					alice.Run("click FriendsPanel/CloseButton");
				Assert.Throws<InvalidOperationException>(() => alice.Run("click FriendsPanel/CloseButton"));
			});
		}

		[Fact]
		public void AnEMailFindsItsPlayerAnUnknownNameNoneAndOnesOwnNameIsRefused()
		{
			OnMoreScreen((alice, server) => {
				alice.Run("click SearchButton");
				alice.Run("type SearchInput bob@example.com");
				alice.Run("click FindButton");
				alice.Until("SearchPanel/Result/Label: bob");
				alice.Run("type SearchInput nobody");
				alice.Run("click FindButton");
				// An unknown name leaves the wait label empty and shows no result row.
				var shown = alice.Until("SearchPanel/Wait: \n");
				Assert.DoesNotContain("Result/Label", shown);
				alice.Run("type SearchInput alice");
				alice.Run("click FindButton");
				// Searching for one's own name is refused with a message instead of a result.
				Assert.Contains("SearchPanel/Wait: You can't search yourself...", alice.Run("show"));
			});
		}

		[Fact]
		public void AnInviteReachesTheMailerAndItsReplyShowsForTwoSeconds()
		{
			OnMoreScreen((alice, server) => {
				alice.Run("click InviteButton");
				alice.Run("type EmailInput carol@example.com");
				alice.Run("click SendButton");
				alice.Until("MailResponse: Message has been sent to carol@example.com");
				lock (server.Sync)
					Assert.Equal("carol@example.com", server.State.Area<Mail.Sent>().Single().To);
				alice.Run("wait 2");
				// After two seconds the reply label is empty again.
				Assert.Contains("MailResponse: \n", alice.Run("show"));
			});
		}
	}
}
