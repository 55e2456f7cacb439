// Stands in for the PHP relay that SendTweet posts to (Twitter/sendtweet.php): it takes the form
// {consumer_key, consumer_secret, token, secret, message}, keeps the tweet under the account its
// token names and answers with it; without all four credentials it answers 401, without a message 400.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class Tweets : IStandInModule
	{
		public class Tweet { public string Token, Message; }

		/// <summary>The tweets posted so far, oldest first.</summary>
		public class Posted : List<Tweet> { }

		public void Register(StandInServer server)
		{
			server.OnHttp("Twitter/sendtweet.php", call =>
			{
				foreach (var key in new[] { "consumer_key", "consumer_secret", "token", "secret" })
					if (string.IsNullOrEmpty(call[key])) return new HttpReply { Status = 401, Body = "Missing " + key + "." };
				if (string.IsNullOrEmpty(call["message"])) return new HttpReply { Status = 400, Body = "Empty message." };
				var posted = call.State.Area<Posted>();
				posted.Add(new Tweet { Token = call["token"], Message = call["message"] });
				return new HttpReply { Body = new JObject { ["id"] = posted.Count, ["text"] = call["message"] }.ToString(Newtonsoft.Json.Formatting.None) };
			});
		}
	}
}
