/*
 * Instagram form of SocialAccount, deserialized from JSON by the server singleton. It counts as
 * signed in when the shared InstagramUsername field is non-null, and that field is also the name
 * it reports. NewFromJsonObject lets code holding only a base SocialAccount build another account
 * of the same kind.
 */
using SimpleJsonLibrary;


namespace BackendService.Implementation.Social.Instagram
{
	[DataContract]
	public class InstagramAccount : SocialAccount
	{
	    public InstagramAccount()
	    {
	    }

	    public static InstagramAccount FromJsonObject(JsonObject json)
		{
            return Server.ServerSingleton.DeserializeJsonObject<InstagramAccount>(json);
		}

        #region SocialAccount
        public override bool IsSignedInToSocial
        {
            get { return InstagramUsername != null; }
        }

        public override string SocialUsername
        {
            get { return InstagramUsername; }
        }

        public override SocialAccount NewFromJsonObject(JsonObject json)
        {
            return FromJsonObject(json);
        }
        #endregion
	}
}
