// Stands in for the game backend's database: the users (with their profiles and statuses) and the
// settings the endpoints answer from, kept in memory. Optionally seeded from the JSON array of users in the
// file named by BACKEND_SEED. Other areas keep their own data through Area<T>().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Servers
{
	/// <summary>A user as the backend stores it. The JSON keys are the game's wire keys (SignUpInfo) plus a few of the server's own.</summary>
	public class UserRecord
	{
		[JsonProperty("un")] public string UserName;
		[JsonProperty("mail")] public string Email;
		[JsonProperty("pw")] public string Password;
		[JsonProperty("mob")] public string Mobile;
		/// <summary>"yyyy-MM-dd" or null.</summary>
		[JsonProperty("bthD")] public string BirthDate;
		[JsonProperty("char")] public string CharacterName;
		/// <summary>Gender name: "Unknown", "Male", "Female".</summary>
		[JsonProperty("sex")] public string Sex = "Unknown";
		/// <summary>PlayerStatus description: "Pending", "Offline", "Online", "In Saloon", "In Battle".</summary>
		[JsonProperty("st")] public string Status = Statuses.Offline;
		/// <summary>The PlayerInfo JSON string, as the client sent it.</summary>
		[JsonProperty("pInf")] public string Profile;
		/// <summary>First log-in not done yet (the game's "new").</summary>
		[JsonProperty("new")] public bool FirstLogIn = true;
		/// <summary>Not activated or banned: s/au answers "Lk!".</summary>
		[JsonProperty("locked")] public bool Locked;
		/// <summary>UTC times of successful log-ins, oldest first.</summary>
		[JsonProperty("logIns")] public List<DateTime> LogIns = new List<DateTime>();
		[JsonProperty("resetRequests")] public int PasswordResetRequests;
		[JsonProperty("verificationMails")] public int VerificationMailsSent;
	}

	public static class Statuses
	{
		public const string Pending = "Pending", Offline = "Offline", Online = "Online", InSaloon = "In Saloon", InBattle = "In Battle";
		public static readonly string[] All = { Pending, Offline, Online, InSaloon, InBattle };
	}

	public class BackendState
	{
		public List<UserRecord> Users { get; } = new List<UserRecord>();
		/// <summary>The client version the server calls Latest (the game sends ServerHelper.Version = 3).</summary>
		public int CurrentVersion = 3;
		/// <summary>Versions from this one up to CurrentVersion are CanBeUsed; older ones are TooOld.</summary>
		public int OldestUsableVersion = 2;

		readonly Dictionary<Type, object> areas = new Dictionary<Type, object>();

		/// <summary>The data of another area (notifications, rewards, mails...), created on first use.</summary>
		public T Area<T>() where T : class, new()
		{
			object area;
			lock (areas)
				if (!areas.TryGetValue(typeof(T), out area)) areas[typeof(T)] = area = new T();
			return (T)area;
		}

		public UserRecord FindByName(string userName)
		{
			return userName == null ? null : Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
		}

		public UserRecord FindByEmail(string email)
		{
			return email == null ? null : Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>By e-mail, else by user name (the log-in box takes either).</summary>
		public UserRecord FindByLogin(string emailOrName)
		{
			return FindByEmail(emailOrName) ?? FindByName(emailOrName);
		}

		/// <summary>Adds the users of a JSON array file (UserRecord keys).</summary>
		public void LoadSeed(string path)
		{
			Users.AddRange(JsonConvert.DeserializeObject<List<UserRecord>>(File.ReadAllText(path)));
		}

		public static BackendState FromEnvironment()
		{
			var state = new BackendState();
			string seed = Environment.GetEnvironmentVariable("BACKEND_SEED");
			if (!string.IsNullOrEmpty(seed)) state.LoadSeed(seed);
			return state;
		}
	}
}
