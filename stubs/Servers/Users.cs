// Stands in for the user and socket orders of the game's backend order server (s/au, s/tim, usr/*):
// log-in with one session per user (kick on "ko"), the user lookup, profile, first-log-in flag and
// presence status with pushes to subscribers. A closing socket sets its user Offline.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class Users : IStandInModule
	{
		public const string WrongCredentials = "Wrong e-mail, user name or password.";

		public void Register(StandInServer server)
		{
			server.OnOrder("s/au", LogIn, anonymous: true);
			server.OnOrder("s/tim", call => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture));
			server.OnOrder("usr/gtUInf", GetUserInfo, anonymous: true);
			server.OnOrder("usr/stPInf", call =>
			{
				if (call.Data.Type != JTokenType.String) return Codes.InvalidData;
				call.User.Profile = (string)call.Data;
				return Codes.OK;
			});
			server.OnOrder("usr/stNew", call =>
			{
				if (call.Data.Type != JTokenType.Boolean) return Codes.InvalidData;
				call.User.FirstLogIn = (bool)call.Data;
				return Codes.OK;
			});
			server.OnOrder("usr/stSt", call =>
			{
				var status = call.Data.Type == JTokenType.String ? (string)call.Data : null;
				if (!Statuses.All.Contains(status)) return Codes.InvalidData;
				SetStatus(call.Server, call.User, status);
				return Codes.OK;
			});
			server.OnOrder("usr/sbSt", Subscribe);
			server.SessionClosed += session =>
			{
				var user = session.User;
				if (user != null && !server.sessions.Any(s => s.User == user))
					SetStatus(server, user, Statuses.Offline);
			};
		}

		/// <summary>Sets a user's status and pushes usr/stSt {un, st} to every socket subscribed to that user.</summary>
		public static void SetStatus(StandInServer server, UserRecord user, string status)
		{
			user.Status = status;
			server.Push(s => s.StatusSubscriptions.Contains(user.UserName), "usr", "stSt", new JObject { ["un"] = user.UserName, ["st"] = status });
		}

		/// <summary>d = {email: e-mail or user name, pass, ko: true or null}.</summary>
		static object LogIn(OrderCall call)
		{
			var d = call.Data as JObject;
			if (d == null) return Codes.InvalidData;
			var user = call.State.FindByLogin((string)d["email"]);
			if (user == null || user.Password != (string)d["pass"]) return WrongCredentials;
			if (user.Locked) return Codes.AccountLocked;
			var others = call.Server.sessions.Where(s => s != call.Session && s.User == user).ToList();
			if (others.Count > 0)
			{
				if (d["ko"]?.Type != JTokenType.Boolean || !(bool)d["ko"]) return Codes.AlreadyLoggedIn;
				foreach (var other in others)
				{
					other.User = null;	// its close no longer concerns the user
					other.StatusSubscriptions.Clear();
					other.Close(Session.OrderJson("s", "cl", Session.RandomId(), Codes.KickedByOtherSocket));
				}
			}
			var previous = call.Session.User;
			call.Session.User = user;
			if (previous != null && previous != user && !call.Server.sessions.Any(s => s.User == previous))
				SetStatus(call.Server, previous, Statuses.Offline);
			user.LogIns.Add(DateTime.UtcNow);
			if (user.Status == Statuses.Offline || user.Status == Statuses.Pending)
				SetStatus(call.Server, user, Statuses.Online);
			return Codes.OK;
		}

		/// <summary>d = {un} or {mail} or {me: true}; answers "NF" or the user (for "me" with its own fields and "new").</summary>
		static object GetUserInfo(OrderCall call)
		{
			var d = call.Data as JObject;
			if (d == null) return Codes.InvalidData;
			if (d["me"]?.Type == JTokenType.Boolean && (bool)d["me"])
				return call.User == null ? Codes.InvalidAuth : (object)UserJson(call.User, true);
			string name = (string)d["un"], mail = (string)d["mail"];
			if (name == null && mail == null) return Codes.InvalidData;
			var user = name != null ? call.State.FindByName(name) : call.State.FindByEmail(mail);
			return user == null ? Codes.NotFound : (object)UserJson(user, false);
		}

		/// <summary>UserInfo's keys (un, pInf as a string, sex, st); for oneself SignUpInfo's too (mail, mob, bthD, char, new), never pw.</summary>
		public static JObject UserJson(UserRecord user, bool self)
		{
			var json = new JObject { ["un"] = user.UserName, ["pInf"] = user.Profile, ["sex"] = user.Sex ?? "Unknown", ["st"] = user.Status };
			if (!self) return json;
			json["mail"] = user.Email;
			json["mob"] = user.Mobile;
			json["char"] = user.CharacterName;
			if (user.BirthDate != null) json["bthD"] = user.BirthDate;	// SignUpInfo cannot read a null date
			json["new"] = user.FirstLogIn;
			return json;
		}

		/// <summary>d = StatusSubscriptionData&lt;user name, subscribe&gt;: {un, sub}. Answers that user's status text, or "NF".</summary>
		static object Subscribe(OrderCall call)
		{
			var d = call.Data as JObject;
			var name = (string)d?["un"];
			var subscribe = (bool?)d?["sub"] ?? true;
			if (name == null) return Codes.InvalidData;
			var user = call.State.FindByName(name);
			if (user == null) return Codes.NotFound;
			if (subscribe) call.Session.StatusSubscriptions.Add(user.UserName);
			else call.Session.StatusSubscriptions.Remove(user.UserName);
			return user.Status;
		}
	}
}
