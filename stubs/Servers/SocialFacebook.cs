// Stands in for Facebook and the game backend's Facebook endpoints, which are not available: the game's
// Facebook page (https://www.facebook.com/ExamplePage: a visit by a browser signed in to Facebook likes
// it), Facebook/GetIsFan.php, Facebook/Invite/InviteToApp.php (a visit invites the account's friends),
// Facebook/GetFriends.php and the friends' pictures (Facebook/Picture.php, a PNG of one colour). The
// stand-in's Facebook accounts are all friends of each other.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
	public class SocialFacebook : IStandInModule
	{
		const string PictureUrl = "https://www.backend.example/Facebook/Picture.php?id=";

		public void Register(StandInServer server)
		{
			server.OnHttp("ExamplePage", call =>
			{
				var account = Social.SignedIn(call, "Facebook");
				if (account == null) return HttpReply.Page("<p>Log in to Facebook to like this page.</p>");
				account.Fan = true;
				return HttpReply.Page("<p>" + account.Name + " likes this page.</p>");
			});
			server.OnHttp("Facebook/GetIsFan.php", call =>
			{
				var account = Account(call, call["FacebookID"]);
				return account == null ? HttpReply.Fail("Unknown Facebook account.") : HttpReply.Success(new JObject { ["Liked"] = account.Fan });
			});
			server.OnHttp("Facebook/Invite/InviteToApp.php", call =>
			{
				var account = Social.SignedIn(call, "Facebook");
				if (account == null) return HttpReply.Page("<p>Log in to Facebook to invite your friends.</p>");
				account.FriendsInvited = Friends(call, account).Count();
				return HttpReply.Page("<p>" + account.FriendsInvited + " friends invited.</p>");
			});
			server.OnHttp("Facebook/GetFriends.php", call =>
			{
				var user = Social.Authenticated(call);
				if (user == null) return HttpReply.Fail(Users.WrongCredentials);
				var account = call.State.Area<SocialState>().Linked(user, "Facebook");
				if (account == null) return HttpReply.Fail("No Facebook account is linked to this user.");
				var data = new JArray(Friends(call, account).Select(f => new JObject { ["id"] = f.Id.ToString(), ["name"] = f.Name, ["picture"] = PictureUrl + f.Id }));
				return HttpReply.Success(new JObject { ["data"] = data });
			});
			server.OnHttp("Facebook/Picture.php", call =>
			{
				var account = Account(call, call["id"]);
				return account == null ? new HttpReply { Status = 404, Body = "No such picture." } : new HttpReply { ContentType = "image/png", Data = Picture(account.Id) };
			});
		}

		static SocialAccountRecord Account(HttpCall call, string id)
		{
			return call.State.Area<SocialState>().Accounts.FirstOrDefault(a => a.Platform == "Facebook" && a.Id.ToString() == id);
		}

		static IEnumerable<SocialAccountRecord> Friends(HttpCall call, SocialAccountRecord account)
		{
			return call.State.Area<SocialState>().Accounts.Where(a => a.Platform == "Facebook" && a != account);
		}

		/// <summary>A 50x50 PNG in a colour made from the id.</summary>
		static byte[] Picture(long id)
		{
			const int size = 50;
			var colour = new[] { (byte)(id * 40), (byte)(id * 90), (byte)(id * 150) };
			return Png.Encode(size, size, y => Enumerable.Repeat(colour, size).SelectMany(c => c).ToArray());
		}
	}
}
