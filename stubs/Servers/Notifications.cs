// Stands in for the game backend's notification orders (not/*): each account's notifications, kept in
// memory and ordered newest first (by time, then id). not/gtN gives a page of them, d = {off, cnt, uns}
// (skip, take, only unseen), or those newer than one, d = {nt, uns}; not/newN stores the notification
// the client sent and pushes it (not/NCr) to the account's sockets; not/stSn marks one seen by id and
// pushes it (not/SnSt). An account with a linked Facebook account that has not yet liked the game's page
// or invited its friends is asked to (a "fbL" and a "fbI" notification, once each).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class NotificationRecord
	{
		public int Id;
		/// <summary>NotificationType description: "wpn", "pUp", "cst", "frRq", "frAc", "cht", "rwd", "hot", "fbL", "fbI".</summary>
		public string Type;
		/// <summary>UTC.</summary>
		public DateTime At;
		public bool Seen;
		/// <summary>The store item's GUI name, the other user's name or the reward's text.</summary>
		public string Data;

		public JObject ToJson()
		{
			return new JObject { ["id"] = Id, ["tp"] = Type, ["at"] = Time(At), ["sn"] = Seen, ["d"] = Data };
		}

		public static string Time(DateTime utc) { return utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture); }
	}

	public class Notifications : IStandInModule
	{
		public class Kept : Dictionary<UserRecord, List<NotificationRecord>> { public int LastId; }

		public void Register(StandInServer server)
		{
			server.OnOrder("not/gtN", Get);
			server.OnOrder("not/newN", call =>
			{
				var d = call.Data as JObject;
				var type = (string)d?["tp"];
				if (type == null) return Codes.InvalidData;
				DateTime at;
				var text = (string)d["at"];
				if (text == null) at = DateTime.UtcNow;
				else if (!DateTime.TryParseExact(text, new[] { "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ss'Z'", "yyyy-MM-dd" },
					CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out at))
					return Codes.InvalidData;
				Add(call.Server, call.User, type, (string)d["d"], at);
				return Codes.OK;
			});
			server.OnOrder("not/stSn", call =>
			{
				var n = call.Data.Type == JTokenType.Integer ? Of(call.State, call.User).FirstOrDefault(x => x.Id == (int)call.Data) : null;
				if (n == null) return Codes.NotFound;
				n.Seen = true;
				call.Server.Push(s => s.User == call.User, "not", "SnSt", n.ToJson());
				return Codes.OK;
			});
		}

		/// <summary>A user's notifications, newest first.</summary>
		public static List<NotificationRecord> Of(BackendState state, UserRecord user)
		{
			var kept = state.Area<Kept>();
			List<NotificationRecord> list;
			if (!kept.TryGetValue(user, out list)) kept[user] = list = new List<NotificationRecord>();
			return list;
		}

		/// <summary>Stores a new notification for the user and pushes it (not/NCr) to the user's sockets.</summary>
		public static NotificationRecord Add(StandInServer server, UserRecord user, string type, string data, DateTime at)
		{
			lock (server.Sync)
			{
				var n = new NotificationRecord { Id = ++server.State.Area<Kept>().LastId, Type = type, Data = data, At = at };
				var list = Of(server.State, user);
				list.Add(n);
				list.Sort((a, b) => b.At != a.At ? b.At.CompareTo(a.At) : b.Id.CompareTo(a.Id));
				server.Push(s => s.User == user, "not", "NCr", n.ToJson());
				return n;
			}
		}

		static object Get(OrderCall call)
		{
			var d = call.Data as JObject;
			if (d == null) return Codes.InvalidData;
			AskForFacebook(call);
			var list = Of(call.State, call.User).AsEnumerable();
			if (d["nt"] != null)
			{
				int newerThan = (int)d["nt"];
				list = list.TakeWhile(n => n.Id != newerThan);
			}
			if (d["uns"]?.Type == JTokenType.Boolean && (bool)d["uns"])
				list = list.Where(n => !n.Seen);
			if (d["off"] != null)
				list = list.Skip((int)d["off"]).Take((int)d["cnt"]);
			return new JArray(list.Select(n => n.ToJson()));
		}

		static void AskForFacebook(OrderCall call)
		{
			var facebook = call.State.Area<SocialState>().Linked(call.User, "Facebook");
			if (facebook == null) return;
			var mine = Of(call.State, call.User);
			if (!facebook.Fan && !mine.Any(n => n.Type == "fbL"))
				Add(call.Server, call.User, "fbL", null, DateTime.UtcNow);
			if (facebook.FriendsInvited == 0 && !mine.Any(n => n.Type == "fbI"))
				Add(call.Server, call.User, "fbI", null, DateTime.UtcNow);
		}
	}
}
