using SimpleJsonLibrary;


namespace BackendService.Implementation.Social.Facebook
{
	/// <summary>
	/// Facebook view of the shared social account data.
	/// </summary>
	[DataContract]
	public class FacebookAccount : SocialAccount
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
            // The account counts as signed in to Facebook only when the server returned a name.
            get { return FacebookName != null; }
        }

        public override string SocialUsername
        {
            get { return FacebookName; }
        }

        /// <summary>
        /// Lets base-class code build a new object of this same subtype from a server response.
        /// </summary>
        public override SocialAccount NewFromJsonObject(JsonObject json)
        {
            return FromJsonObject(json);
        }
        #endregion
	}
}
