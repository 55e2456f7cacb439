// Stands in for the game backend's reward orders: rwd/gt answers the account's pending rewards
// [{id, ev, at, d}], first adding those earned since the last ask; rwd/dl deletes one by id. Earned are:
// on the first log-in of a day (UserRecord.LogIns), "cl" with the streak's days when the previous log-in
// was the day before, else "ncl" with the days absent; "fbl" once the linked Facebook account likes the
// game's page; "fbi" with the number of friends invited since the last such reward (SocialFacebook).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class RewardRecord
	{
		public int Id;
		/// <summary>RewardEvent description: "cl", "ncl", "fbl", "fbi".</summary>
		public string Event;
		public DateTime At;
		/// <summary>Streak days, days absent or friends invited; null for "fbl".</summary>
		public int? Days;
	}

	/// <summary>One account's pending rewards and what has already earned one.</summary>
	public class AccountRewards
	{
		public List<RewardRecord> Pending = new List<RewardRecord>();
		/// <summary>The log-in day (UTC) last rewarded.</summary>
		public DateTime LogInDay;
		public bool Liked;
		public int Invited;
	}

	public class Rewards : IStandInModule
	{
		public class Kept : Dictionary<UserRecord, AccountRewards> { public int LastId; }

		public void Register(StandInServer server)
		{
			server.OnOrder("rwd/gt", call => new JArray(Of(call.State, call.User).Pending.Select(r =>
				new JObject { ["id"] = r.Id, ["ev"] = r.Event, ["at"] = NotificationRecord.Time(r.At), ["d"] = r.Days })));
			server.OnOrder("rwd/dl", call =>
			{
				var pending = Of(call.State, call.User).Pending;
				return call.Data.Type == JTokenType.Integer && pending.RemoveAll(r => r.Id == (int)call.Data) > 0 ? Codes.OK : Codes.NotFound;
			});
		}

		/// <summary>The user's rewards, with those earned since the last call added to Pending.</summary>
		public static AccountRewards Of(BackendState state, UserRecord user)
		{
			var kept = state.Area<Kept>();
			AccountRewards rewards;
			if (!kept.TryGetValue(user, out rewards)) kept[user] = rewards = new AccountRewards();
			Action<string, int?> earn = (ev, days) =>
				rewards.Pending.Add(new RewardRecord { Id = ++kept.LastId, Event = ev, At = DateTime.UtcNow, Days = days });

			var days = user.LogIns.Select(t => t.Date).Distinct().OrderByDescending(t => t).ToList();
			if (days.Count > 0 && days[0] != rewards.LogInDay)
			{
				rewards.LogInDay = days[0];
				int streak = 1;
				while (streak < days.Count && days[streak] == days[0].AddDays(-streak)) streak++;
				if (streak > 1) earn("cl", streak);
				else if (days.Count > 1) earn("ncl", (int)(days[0] - days[1]).TotalDays - 1);
			}
			var facebook = state.Area<SocialState>().Linked(user, "Facebook");
			if (facebook != null && facebook.Fan && !rewards.Liked)
			{
				rewards.Liked = true;
				earn("fbl", null);
			}
			if (facebook != null && facebook.FriendsInvited > rewards.Invited)
			{
				earn("fbi", facebook.FriendsInvited - rewards.Invited);
				rewards.Invited = facebook.FriendsInvited;
			}
			return rewards;
		}
	}
}
