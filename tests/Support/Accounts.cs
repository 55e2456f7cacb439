using Servers;

namespace Tests.Support
{
	/// <summary>Accounts the stand-in backend starts with, each with the default character for its gender.</summary>
	public static class Accounts
	{
		public static UserRecord Add(StandInServer server, string name, Gender gender = Gender.Male, bool firstLogIn = false)
		{
			var info = new PlayerInfo(gender) { userName = name };
			info.SetToDefaultCharacter();
			var user = new UserRecord {
				UserName = name, Email = name + "@example.com", Password = "secret" + name,
				Sex = gender == Gender.Male ? "Male" : "Female", Profile = info.ToJsonString(), FirstLogIn = firstLogIn,
			};
			lock (server.Sync)
				server.State.Users.Add(user);
			return user;
		}

		/// <summary>The stored profile of a user, as the game reads it.</summary>
		public static PlayerInfo Profile(StandInServer server, string name)
		{
			var info = new PlayerInfo();
			lock (server.Sync)
				info.LoadFromJsonString(server.State.FindByName(name).Profile, null);
			return info;
		}
	}
}
