/*
 * Twitter form of SocialAccount, deserialized from JSON by the server singleton. It counts as
 * signed in when the shared TwitterName field is non-null, and that field is also the name it
 * reports. NewFromJsonObject lets code holding only a base SocialAccount build another account of
 * the same kind.
 */
using SimpleJsonLibrary;


namespace BackendService.Implementation.Social.Twitter
{
	[DataContract]
    public class TwitterAccount : SocialAccount
    {
        public TwitterAccount()
        {
        }

        public static TwitterAccount FromJsonObject(JsonObject json)
        {
            return Server.ServerSingleton.DeserializeJsonObject<TwitterAccount>(json);
        }

        #region SocialAccount
        public override bool IsSignedInToSocial
        {
            get { return TwitterName != null; }
        }

        public override string SocialUsername
        {
            get { return TwitterName; }
        }

        public override SocialAccount NewFromJsonObject(JsonObject json)
        {
            return FromJsonObject(json);
        }
        #endregion
	}
}
