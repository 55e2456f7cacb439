// Stands in for the game backend's social endpoints and for the social sites behind them (Twitter,
// Instagram, Facebook), which are not available: CreatePID.php; {Platform}/StartSignIn.php, the page
// the browser opens, which signs the PID in to the browser's account on that site (a new one when the
// browser has none; the site's cookie remembers it) and sends the player back to the app;
// GetUserInfo.php (by PID, or the user's linked accounts); LinkSocialToUser.php (to the user, or to a
// new user); Share.php. Facebook's part is in SocialFacebook.cs. Accounts are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class SocialAccountRecord
	{
		/// <summary>"Twitter", "Instagram" or "Facebook".</summary>
		public string Platform, Name;
		public long Id;
		/// <summary>The game user it is linked to, or null.</summary>
		public UserRecord User;
		/// <summary>The texts shared on it (Share.php).</summary>
		public List<string> Posts = new List<string>();
		/// <summary>Facebook: the game's page was visited (liked); the friends invited to the game.</summary>
		public bool Fan;
		public int FriendsInvited;
	}

	public class SocialState
	{
		public List<SocialAccountRecord> Accounts = new List<SocialAccountRecord>();
		/// <summary>PID -> (PIDSecret, the account signed in with it or null).</summary>
		public Dictionary<string, Tuple<string, SocialAccountRecord>> Pids = new Dictionary<string, Tuple<string, SocialAccountRecord>>();

		/// <summary>The user's linked account on that site, or null.</summary>
		public SocialAccountRecord Linked(UserRecord user, string platform)
		{
			return Accounts.FirstOrDefault(a => a.User == user && a.Platform == platform);
		}
	}

	public class Social : IStandInModule
	{
		public static readonly string[] Platforms = { "Twitter", "Instagram", "Facebook" };
		const string UnknownPid = "Unknown PID or PIDSecret.";

		public void Register(StandInServer server)
		{
			server.OnHttp("CreatePID.php", call =>
			{
				string pid = Guid.NewGuid().ToString("N"), secret = Guid.NewGuid().ToString("N");
				call.State.Area<SocialState>().Pids[pid] = Tuple.Create(secret, (SocialAccountRecord)null);
				return HttpReply.Success(new JObject { ["PID"] = pid, ["PIDSecret"] = secret });
			});
			foreach (var platform in Platforms)
				server.OnHttp(platform + "/StartSignIn.php", call => StartSignIn(call, platform));
			server.OnHttp("GetUserInfo.php", GetUserInfo);
			server.OnHttp("LinkSocialToUser.php", Link);
			server.OnHttp("Share.php", call =>
			{
				var user = Authenticated(call);
				if (user == null) return HttpReply.Fail(Users.WrongCredentials);
				var accounts = call.State.Area<SocialState>().Accounts.Where(a => a.User == user).ToList();
				if (accounts.Count == 0) return HttpReply.Fail("No social account is linked to this user.");
				accounts.ForEach(a => a.Posts.Add(call["Text"]));
				return HttpReply.Success();
			});
		}

		/// <summary>The account the browser is signed in to on that site (its cookie), or null.</summary>
		public static SocialAccountRecord SignedIn(HttpCall call, string platform)
		{
			string id;
			call.Cookies.TryGetValue(platform, out id);
			return call.State.Area<SocialState>().Accounts.FirstOrDefault(a => a.Platform == platform && a.Id.ToString() == id);
		}

		/// <summary>The user named by the fields Username and Password, or null.</summary>
		public static UserRecord Authenticated(HttpCall call)
		{
			var user = call.State.FindByLogin(call["Username"]);
			return user != null && user.Password == call["Password"] ? user : null;
		}

		public static HttpReply Redirect(string url)
		{
			return new HttpReply { Status = 302, Headers = { ["Location"] = url } };
		}

		static HttpReply StartSignIn(HttpCall call, string platform)
		{
			var social = call.State.Area<SocialState>();
			Tuple<string, SocialAccountRecord> pid;
			if (call["PID"] == null || !social.Pids.TryGetValue(call["PID"], out pid))
				return Redirect("app://social-log-in/fail?error=" + Uri.EscapeDataString(UnknownPid));
			var account = SignedIn(call, platform);
			if (account == null)
			{
				long id = social.Accounts.Select(a => a.Id).DefaultIfEmpty().Max() + 1;
				social.Accounts.Add(account = new SocialAccountRecord { Platform = platform, Id = id, Name = platform + "User" + id });
			}
			social.Pids[call["PID"]] = Tuple.Create(pid.Item1, account);
			var reply = Redirect("app://social-log-in/success");
			reply.Headers["Set-Cookie"] = platform + "=" + account.Id + "; Path=/";
			return reply;
		}

		/// <summary>The pending sign-in named by the fields PID and PIDSecret, or null.</summary>
		static Tuple<string, SocialAccountRecord> Pid(HttpCall call)
		{
			Tuple<string, SocialAccountRecord> pid;
			return call["PID"] != null && call.State.Area<SocialState>().Pids.TryGetValue(call["PID"], out pid) && pid.Item1 == call["PIDSecret"] ? pid : null;
		}

		/// <summary>Adds SocialAccount's keys for the account: its site's ID and name, and the linked user's Username and Password.</summary>
		static JObject Describe(SocialAccountRecord account, JObject json)
		{
			json[account.Platform + "ID"] = account.Id;
			json[account.Platform == "Instagram" ? "InstagramUsername" : account.Platform + "Name"] = account.Name;
			if (account.User != null)
			{
				json["Username"] = account.User.UserName;
				json["Password"] = account.User.Password;
			}
			return json;
		}

		/// <summary>By PID and PIDSecret: that sign-in's account. By Username and Password: every account linked to the user.</summary>
		static HttpReply GetUserInfo(HttpCall call)
		{
			if (call["PID"] != null)
			{
				var pid = Pid(call);
				if (pid == null) return HttpReply.Fail(UnknownPid);
				var json = new JObject { ["PID"] = call["PID"], ["PIDSecret"] = pid.Item1 };
				return HttpReply.Success(pid.Item2 == null ? json : Describe(pid.Item2, json));
			}
			var user = Authenticated(call);
			if (user == null) return HttpReply.Fail(Users.WrongCredentials);
			var mine = new JObject();
			foreach (var account in call.State.Area<SocialState>().Accounts.Where(a => a.User == user))
				Describe(account, mine);
			return HttpReply.Success(mine);
		}

		/// <summary>PID, PIDSecret, CreateNewUser "1" with NewUserData (SignUpInfo JSON), or "0" with Username and Password.</summary>
		static HttpReply Link(HttpCall call)
		{
			var pid = Pid(call);
			if (pid == null || pid.Item2 == null) return HttpReply.Fail(UnknownPid);
			var account = pid.Item2;
			if (account.User != null) return HttpReply.Fail("This " + account.Platform + " account is already linked to a user.");
			var state = call.State;
			UserRecord user;
			if (call["CreateNewUser"] == "1")
			{
				JObject d;
				try { d = Json.Parse(call["NewUserData"] ?? ""); }
				catch (JsonException) { return HttpReply.Fail("Invalid sign-up data."); }
				string name = (string)d["un"], sex = (string)d["sex"];
				if (string.IsNullOrEmpty(name)) return HttpReply.Fail("A user name is required.");
				if (state.FindByName(name) != null) return HttpReply.Fail("This user name is already taken.");
				state.Users.Add(user = new UserRecord
				{
					UserName = name, Email = (string)d["mail"], Password = Guid.NewGuid().ToString("N"),
					Mobile = (string)d["mob"], BirthDate = (string)d["bthD"], CharacterName = (string)d["char"],
					Sex = sex == "Male" || sex == "Female" ? sex : "Unknown", Profile = (string)d["pInf"],
					FirstLogIn = d["new"]?.Type == JTokenType.Boolean ? (bool)d["new"] : true,
				});
			}
			else
			{
				user = Authenticated(call);
				if (user == null) return HttpReply.Fail(Users.WrongCredentials);
				if (state.Area<SocialState>().Linked(user, account.Platform) != null)
					return HttpReply.Fail("This user already has a linked " + account.Platform + " account.");
			}
			account.User = user;
			return HttpReply.Success(Describe(account, new JObject { ["PID"] = call["PID"], ["PIDSecret"] = pid.Item1 }));
		}
	}
}
