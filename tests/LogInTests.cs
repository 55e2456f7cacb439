/*
 * Checks in a separate game process that a wrong password shows the server's reason in the status
 * label, and that the form can then be submitted again with the right password, which is done with
 * no further check.
 */
using Servers;
using Tests.Support;
using Xunit;

namespace Tests
{
	public class LogInTests
	{
		[Fact]
		public void WrongPasswordShowsTheServersReasonAndGivesTheFormBack()
		{
			var server = new StandInServer();
			var address = server.Start();
			Accounts.Add(server, "alice");
			using (var player = new HostProcess(address))
			{
				player.Run("type EmailInput alice@example.com");
				player.Run("type PasswordInput wrong");
				player.Run("click LogInButton");
				player.Until("StatusLabel: Wrong e-mail, user name or password.");
				player.Run("type PasswordInput secretalice");
				player.Run("click LogInButton");
			}
			server.Stop();
		}
	}
}
