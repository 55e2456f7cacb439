/*
 * The Facebook kind of SocialAccount, built from JSON through the server's installed serializer
 * strategy. It counts as signed in whenever FacebookName is non-null, which is also the social
 * username. Its fetcher supplies the JSON conversion and the sign-in address, which takes the
 * process id as the PID query parameter.
 */
using BackendService.Implementation.Social.Facebook;
using SimpleJsonLibrary;
using UnityEngine;

namespace BackendService.Implementation.Social.Facebook
{
	[DataContract]
	public class FacebookAccount : SocialAccount, ISocialAccount, IFacebookAccount
	{
	    private FacebookAccount()
	    {
	    }

        public static FacebookAccount FromJsonObject(JsonObject json)
		{
            return Server.ServerSingleton.DeserializeJsonObject<FacebookAccount>(json);
		}

        #region SocialAccount
        public override bool IsSignedInToSocial
        {
            get { return FacebookName != null; }
        }

        public override string SocialUsername
        {
            get { return FacebookName; }
        }

        public override SocialAccount NewFromJsonObject(JsonObject json)
        {
            return FromJsonObject(json);
        }
        #endregion

		public IAsyncOperation LikeFacebookPage() {
			return new FacebookLikeVerifier(this);
		}

		public IAsyncOperation InviteFriends() {
			return new FriendsInviter();
		}

		public IAsyncOperation GetFriends() {
			return new FriendsFetcher();
		}
	}

	public class FacebookAccountFetcher : SocialAccountFetcher {
		protected override SocialAccount AccountFromJson(SimpleJsonLibrary.JsonObject json) {
			return FacebookAccount.FromJsonObject(json);
		}

		protected override string GenerateSignInUrl(string pid) {
			var baseURL = string.Format("https://backend.example/{0}/StartSignIn.php", "Facebook");
			// The pid is added to the query string as given, without escaping.
			return string.Format("{0}?PID={1}", baseURL, pid);
		}

	}
}
