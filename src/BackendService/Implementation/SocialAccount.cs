/*
 * Data contract for an account record returned by the backend. It holds the PID pair used by the
 * sign-in and link requests, the backend login fields, and fields for every supported network.
 * Each network's subclass reads this same set of fields and decides from its own network's field
 * whether it is signed in, so one response can fill any of the three kinds. Setters are private,
 * so outside this class values arrive through deserialization.
 */
using System;
using SimpleJsonLibrary;


namespace BackendService.Implementation
{
    [DataContract]
	public abstract class SocialAccount : ISocialAccount
    {
        protected SocialAccount()
        {
        }

        [DataMember]
        public string PID { get; private set; }

        [DataMember]
        public string PIDSecret { get; private set; }

        [DataMember]
        public string Username { get; private set; }

        [DataMember]
        public string Password { get; private set; }

        #region Twitter
        [DataMember]
        public long TwitterID { get; private set; }

        [DataMember]
        public string TwitterName { get; private set; }
        #endregion

        #region Instagram
        [DataMember]
        public int InstagramID { get; private set; }

        [DataMember]
        public string InstagramUsername { get; private set; }

        [DataMember]
        public string InstagramFullName { get; private set; }

        [DataMember]
        public string InstagramBio { get; private set; }

        [DataMember]
        public string InstagramWebsite { get; private set; }
        #endregion

        #region Facebook
        [DataMember]
        public ulong FacebookID { get; private set; }

        [DataMember]
        public string FacebookName { get; private set; }

        [DataMember]
        public ulong FacebookLocationID { get; private set; }

        [DataMember]
        public string FacebookLocationName { get; private set; }

        /// <summary>
        /// The birthday is not serialized as a DateTime. FacebookBirthdayText carries it as text
        /// under the name FacebookBirthday instead.
        /// </summary>
        [IgnoreDataMember]
        public DateTime? FacebookBirthday { get; private set; }

        /// <summary>
        /// Reading formats the date as MM/dd/yyyy, so a birthday of 5 March 1990 is written
        /// "03/05/1990". No birthday reads as null.
        /// </summary>
        [DataMember("FacebookBirthday")]
        public string FacebookBirthdayText
        {
            get { return FacebookBirthday.HasValue ? FacebookBirthday.Value.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) : null; }
            // Null or empty text gives no birthday. Any other text must match the pattern exactly,
            // or ParseExact throws. The invariant culture keeps '/' a slash and the year Gregorian.
            private set { FacebookBirthday = string.IsNullOrEmpty(value) ? null : (DateTime?) DateTime.ParseExact(value, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture); }
        }
        #endregion

		/// <summary>
		/// True once a backend Username is present, whether or not any social network is signed in.
		/// </summary>
		public bool IsReadyToLogIn
		{
			get { return Username != null; }
		}

        // --------------------------------------------------------------- //

        #region ISocialAccount
        public abstract bool IsSignedInToSocial { get; }
	    public abstract string SocialUsername { get; }
	    public abstract SocialAccount NewFromJsonObject(JsonObject json);
        #endregion
	}
}
