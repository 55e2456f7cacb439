/*
 * Describes a user as it is exchanged with the backend. The player details are kept as an embedded
 * JSON string, and the PlayerInfo property converts it on every access. SignUpInfo adds
 * registration fields, and FromJsonObject picks it over plain UserInfo whenever the JSON has a
 * "new" key. Three exception types carry fixed messages for cancelled operations, logins from
 * another device and locked accounts.
 */
using System;
using SimpleJsonLibrary;

namespace BackendService
{
    [DataContract]
    public class UserInfo
    {
        [DataMember("un")]
        public CaseInsensetiveString Username;
        /// <summary>
        /// Serialized PlayerInfo JSON; reads and writes go through the PlayerInfo property.
        /// </summary>
        [DataMember("pInf")]
        protected string playerInfo;
        [DataMember("sex")]
        public Gender Gender;
        [DataMember("st")]
        internal PlayerStatus InternalPlayerStatus;

        [IgnoreDataMember]
        public PlayerInfo PlayerInfo
        {
            get //Note: Changes will not be committed, assign playerInfo to PlayerInfo for it to take effect
            {
                try
                {
                    // A new object is parsed from the string on each get; on a parse error the raw
                    // string is logged and null is returned, so callers must check for null.
                    PlayerInfo pi = new PlayerInfo();
                    PlayerInfoStorage.LoadFromJsonString(pi, playerInfo, null);
                    return pi;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("Error while deserializing PlayerInfo:\n" + playerInfo);
                    UnityEngine.Debug.LogException(ex);
                    return null;
                }
            }
            set
            {
                // Replaces the stored string as a whole, which is the only way changes reach the
                // serialized form.
                playerInfo = PlayerInfoStorage.ToJsonString(value);
            }
        }

        public UserInfo() { }

        
        public string ToJson()
        {
            // Serializes with SimpleJson directly, so the result includes the subclass fields of a
            // SignUpInfo.
            return SimpleJsonLibrary.SimpleJson.SerializeObject(this);
        }

        public static UserInfo FromJsonObject(object json)
        {
            try
            {
                var jsonObject = json as JsonObject;
                // Only the presence of the "new" key matters, not its value; input that is not a
                // JsonObject always takes the UserInfo path.
                if (jsonObject != null && jsonObject.ContainsKey("new"))
                    return BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<SignUpInfo>(json);
                return BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<UserInfo>(json);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                // The raw input is logged after the exception to help diagnose the failure, and
                // null is returned.
                UnityEngine.Debug.LogWarning(json);
                return null;
            }
        }
    }

    [DataContract]
    public class SignUpInfo : UserInfo
    {
        [DataMember("mail")]
        public CaseInsensetiveString EMail;
        [DataMember("pw")]
        public string Password;
        [DataMember("mob")]
        public string Mobile;
        /// <summary>
        /// Not serialized itself; it travels as BirthDateStr.
        /// </summary>
        [IgnoreDataMember]
        public DateTime BirthDate;
        [DataMember("bthD")]
        protected string BirthDateStr
        {
            get
            {
                return BirthDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                BirthDate = DateTime.ParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        [DataMember("char")]
        public string CharacterName;

        /// <summary>
        /// Defaults to true, and its key "new" is the marker FromJsonObject looks for.
        /// </summary>
        [DataMember("new")]
        public bool FirstLogIn = true;

        public SignUpInfo() { }

        public void Validate(bool isForTwitterSignup = false)
        {
            // The only check made is that Username contains no '/'.
            if (((string)Username).IndexOf('/') >= 0)
            {
                throw new ArgumentException("The character '/' is forbidden in Username, Please select a different name!", "Username");
            }
        }
    }

    public class OperationCancelledException : Exception
    {
        public OperationCancelledException() { }
    }
    public class AlreadyLoggedInException : Exception
    {
        public AlreadyLoggedInException() { }

        /// <summary>
        /// The message is fixed no matter how the exception is constructed.
        /// </summary>
        public override string Message
        {
            get
            {
                return "You are Already Logged in on Another Device.";
            }
        }
    }
    public class AccountLockedException : Exception
    {
        public AccountLockedException() { }
        /// <summary>
        /// Fixed message, like AlreadyLoggedInException.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Account not activated or banned.\nCheck your email, please";
            }
        }
    }
}
