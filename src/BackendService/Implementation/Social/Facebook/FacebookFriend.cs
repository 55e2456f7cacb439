/*
 * One Facebook friend read from a JSON object's "id", "name" and "picture" fields; a missing or
 * non-numeric id makes ulong.Parse throw.
 */
using BackendService.Web;
using SystematicDiligence;
using UnityEngine;

namespace BackendService.Implementation.Social.Facebook {
	public class FacebookFriend : ISocialFriend {
		internal FacebookFriend(SimpleJsonLibrary.JsonObject json) {
			ID = ulong.Parse(json["id"] as string);
			Name = json["name"] as string;
			PictureUrl = json["picture"] as string;
		}

		public ulong ID { get; private set; }
		public string Name { get; private set; }
		public string PictureUrl { get; private set; }
		public SocialService SocialService { get { return SocialService.Facebook; } }

		public IAsyncOperation ReceivePicture() {
			return new ImageReceiver(PictureUrl);
		}
	}
}
