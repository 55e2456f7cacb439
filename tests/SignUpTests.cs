/*
 * Signs up through the LogIn scene's form in a host process, then checks the stored user directly
 * under the server lock. One test completes the form and expects the new player logged in. The
 * other meets the taken-email, empty-nickname and taken-nickname messages and expects no account
 * for the second email.
 */
using System.Text.RegularExpressions;
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	public class SignUpTests
	{
		[Fact]
		public void SignUpCreatesTheAccountAndLogsTheNewPlayerIn()
		{
			var server = new StandInServer();
			var address = server.Start();
			using (var player = new HostProcess(address))
			{
				player.Run("click SignUpButton");
				player.Run("type EmailInput newbie@example.com");
				player.Run("type PasswordInput secret1");
				player.Run("click confirmBtn");
				player.Until("genderOption/Label: male");
				player.Run("click genderOption/Next");
				player.Run("type nicknameValue newbie");
				player.Run("click submitBtn2");
				string shown = "";
				// Up to 80 rounds of 0.25 s; a new player may land in the Tutorial or the Saloon,
				// so either scene passes.
				for (int i = 0; i < 80 && !Regex.IsMatch(shown, "scene: (Saloon|Tutorial)"); i++)
					shown = player.Run("wait 0.25") + player.Run("show");
				Assert.Matches("scene: (Saloon|Tutorial)", shown);
			}
			lock (server.Sync)
			{
				var user = server.State.FindByName("newbie");
				Assert.Equal("newbie@example.com", user.Email);
				Assert.Single(user.LogIns);
			}
			// The gender option started at male and Next was clicked once, so the stored profile
			// is female.
			Assert.Equal(Gender.Female, Accounts.Profile(server, "newbie").Gender);
			server.Stop();
		}

		[Fact]
		public void TakenEmailAndNicknameAndEmptyNicknameShowTheirMessages()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			using (var player = new HostProcess(address))
			{
				player.Run("click SignUpButton");
				player.Run("type EmailInput alice@example.com");
				player.Run("type PasswordInput secret1");
				player.Run("click confirmBtn");
				player.Until("errorMessage/Label: Email already found.");
				// Waits out the error message before the next try.
				player.Run("wait 3.1");
				player.Run("type EmailInput bob@example.com");
				player.Run("click confirmBtn");
				player.Until("genderOption/Label: male");
				player.Run("click submitBtn2");
				player.Until("errorMessage/Label: NickName is empty");
				player.Run("wait 3.1");
				// A '/' cuts the nickname to "alice" and leaves the page usable to submit it again.
				player.Run("type nicknameValue alice/2");
				player.Run("click submitBtn2");
				player.Run("click submitBtn2");
				player.Until("errorMessage/Label: NickName already used.");
			}
			lock (server.Sync)
				Assert.Null(server.State.FindByEmail("bob@example.com"));
			server.Stop();
		}
	}
}
