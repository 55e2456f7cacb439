// Stands in for Facebook and the game backend's Facebook endpoints, which are not available: the game's
// Facebook page (https://www.facebook.com/ExamplePage: a visit by a browser signed in to Facebook likes
// it), Facebook/GetIsFan.php, Facebook/Invite/InviteToApp.php (a visit invites the account's friends),
// Facebook/GetFriends.php and the friends' pictures (Facebook/Picture.php, a PNG of one colour). The
// stand-in's Facebook accounts are all friends of each other.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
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
				var account = call.State.Area<SocialState>().Accounts.FirstOrDefault(a => a.User == user && a.Platform == "Facebook");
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
			var rows = new MemoryStream();
			for (int y = 0; y < size; y++)
			{
				rows.WriteByte(0);
				for (int x = 0; x < size; x++)
					rows.Write(new[] { (byte)(id * 40), (byte)(id * 90), (byte)(id * 150) }, 0, 3);
			}
			var zlib = new MemoryStream();
			zlib.Write(new byte[] { 0x78, 0x9C }, 0, 2);
			using (var deflate = new DeflateStream(zlib, CompressionMode.Compress, true))
				rows.WriteTo(deflate);
			uint a = 1, b = 0;
			foreach (var d in rows.ToArray()) { a = (a + d) % 65521; b = (b + a) % 65521; }
			Int(zlib, b << 16 | a);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(png, "IHDR", new byte[] { 0, 0, 0, size, 0, 0, 0, size, 8, 2, 0, 0, 0 });
			Chunk(png, "IDAT", zlib.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Int(Stream s, uint value) { s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4); }

		static void Chunk(Stream s, string type, byte[] data)
		{
			Int(s, (uint)data.Length);
			var body = type.Select(c => (byte)c).Concat(data).ToArray();
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			foreach (var d in body)
			{
				crc ^= d;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			Int(s, ~crc);
		}
	}
}
