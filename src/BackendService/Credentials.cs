/*
 * Login credentials that are serialized to JSON with SimpleJson, encrypted, and kept under one
 * PlayerPrefs key so the most recent login can be restored. ToString and FromString each call
 * Validate on the Server singleton first. Save stores the ToString output, and GetSaved reverses
 * it.
 */
using SimpleJsonLibrary;
using System;
using UnityEngine;

namespace BackendService
{
    [DataContract]
    public class Credentials
    {
        #region Enumerators

        public enum AccountType
        {
            Social,
            Normal
        }

        #endregion
        #region Constants

        private const string RecentCredentialsKey = "Credentials";

        #endregion

        public Credentials()
        { }

        public Credentials(string username, string password)
        {
            Username = username;
            Password = password;
            Type = AccountType.Normal;
        }

        public Credentials(ISocialAccount socialAccount)
        {
            // The cast requires the concrete SocialAccount type; any other ISocialAccount
            // implementation throws InvalidCastException.
            var sa = (Implementation.SocialAccount)socialAccount;
            Username = sa.Username;
            Password = sa.Password;
            Type = AccountType.Social;
        }


        /// <summary>
        /// Returns encrypted JSON rather than readable text, and Save and FromString both depend on
        /// this format.
        /// </summary>
        public override string ToString()
        {
            ((Implementation.Server)Implementation.Server.Singleton).Validate();
            var json = SimpleJson.SerializeObject(this);
            return Encryption.Encrypt(json);
        }

        public static Credentials FromString(string input)
        {
            ((Implementation.Server)Implementation.Server.Singleton).Validate();
            var json = Encryption.Decrypt(input);
            return SimpleJson.DeserializeObject<Credentials>(json);
        }

        #region Saving

        public static void Save(Credentials creds)
        {
            PlayerPrefs.SetString(RecentCredentialsKey, creds.ToString());
        }

        public static Credentials GetSaved()
        {
            try
            {
                // When the key is absent, the default passed here goes to FromString. Any
                // exception from decrypting or parsing is caught below, so callers get null
                // instead of an error.
                return Credentials.FromString(PlayerPrefs.GetString(RecentCredentialsKey, string.Empty));
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static void ClearSaved()
        {
            PlayerPrefs.DeleteKey(RecentCredentialsKey);
        }
        #endregion

        [DataMember]
        public string Username { get; protected set; }
        [DataMember]
        public string Password { get; protected set; }
        [DataMember]
        public AccountType Type { get; protected set; }
    }
}
