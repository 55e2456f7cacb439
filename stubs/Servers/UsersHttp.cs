// Stands in for the game backend's PHP endpoints about users and the client version:
// Users/CreateNewUser.php, Users/RequestPasswordReset.php, Users/ResendVerification.php, CheckForUpdates.php.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class UsersHttp : IStandInModule
	{
		public void Register(StandInServer server)
		{
			server.OnHttp("Users/CreateNewUser.php", CreateNewUser);
			server.OnHttp("Users/RequestPasswordReset.php", call =>
			{
				var user = call.State.FindByEmail(call["email"]);
				if (user == null) return HttpReply.Fail("No account uses this e-mail.");
				user.PasswordResetRequests++;
				return HttpReply.Success();
			});
			server.OnHttp("Users/ResendVerification.php", call =>
			{
				var user = call.State.FindByLogin(call["Username"]);
				if (user == null || user.Password != call["Password"]) return HttpReply.Fail(Users.WrongCredentials);
				user.VerificationMailsSent++;
				return HttpReply.Success();
			});
			server.OnHttp("CheckForUpdates.php", call =>
			{
				int version;
				if (!int.TryParse(call["Version"], out version)) return HttpReply.Fail("Invalid version.");
				var state = call.State;
				string status = version >= state.CurrentVersion ? "Latest" : version >= state.OldestUsableVersion ? "CanBeUsed" : "TooOld";
				return HttpReply.Success(new JObject { ["CurrentVersionStatus"] = status });
			});
		}

		/// <summary>data = SignUpInfo JSON {un, pInf, sex, st, mail, pw, mob, bthD, char, new}.</summary>
		static HttpReply CreateNewUser(HttpCall call)
		{
			JObject d;
			try { d = Json.Parse(call["data"] ?? ""); }
			catch (JsonException) { return HttpReply.Fail("Invalid sign-up data."); }
			string name = (string)d["un"], mail = (string)d["mail"], password = (string)d["pw"];
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(password))
				return HttpReply.Fail("User name, e-mail and password are required.");
			if (name.IndexOf('/') >= 0) return HttpReply.Fail("The character '/' is forbidden in Username, Please select a different name!");
			var state = call.State;
			if (state.FindByName(name) != null) return HttpReply.Fail("This user name is already taken.");
			if (state.FindByEmail(mail) != null) return HttpReply.Fail("This e-mail is already registered.");
			string sex = (string)d["sex"];
			state.Users.Add(new UserRecord
			{
				UserName = name, Email = mail, Password = password,
				Mobile = (string)d["mob"], BirthDate = (string)d["bthD"], CharacterName = (string)d["char"],
				Sex = sex == "Male" || sex == "Female" ? sex : "Unknown",
				Profile = (string)d["pInf"],
				FirstLogIn = d["new"]?.Type == JTokenType.Boolean ? (bool)d["new"] : true,
				Status = Statuses.Offline,
			});
			return HttpReply.Success();
		}
	}
}
