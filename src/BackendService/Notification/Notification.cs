/*
 * Holds one user notification that is deserialized from JSON through the server singleton, with a
 * single MiscData slot that carries whatever payload the notification type needs. StoreItemName,
 * OtherUsername and RewardNotificationText all read and write that same slot, so only the one that
 * matches Type holds meaningful data. The typed constructor checks that the payload required for
 * each type is present, and FromJsonObject logs any deserialization failure and returns null.
 * Comparer is built from the keys At and then ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendService.Implementation;
using SimpleJsonLibrary;

namespace BackendService.Notification
{
    [DataContract]
    public class Notification
    {
        [DataMember("id")]
        public int ID { get; private set; }

        [DataMember("tp")]
        public NotificationType Type { get; private set; }

        [DataMember("at")]
        public DateTime? At { get; private set; }

        [DataMember("sn")]
        public bool Seen { get; internal set; }


        /// <summary>
        /// Shared payload slot: a string for item, username and reward types, and left null for the
        /// Facebook request types.
        /// </summary>
        [DataMember("d")]
        protected object MiscData;
        public string StoreItemName
        {
            get { return (string)MiscData; }
            private set { MiscData = value; }
        }
        public CaseInsensetiveString OtherUsername
        {
            // The setter stores the username as a plain string, so the getter converts back from
            // string.
            get { return (CaseInsensetiveString)(string)MiscData; }
            private set { MiscData = (string)value; }
        }
        public string RewardNotificationText
        {
            get { return (string)MiscData; }
            private set { MiscData = value; }
        }


        /// <summary>
        /// Sets no Type or payload and performs no validation.
        /// </summary>
        public Notification() { }

        public Notification(NotificationType type, string storeItemName = null, CaseInsensetiveString? otherUsername = default(CaseInsensetiveString?), string rewardNotificationText = null, DateTime? at = default(DateTime?))
        {
            switch (type)
            {
                case NotificationType.WeaponHighlight:
                case NotificationType.PowerUpHighlight:
                case NotificationType.CustomizationHighlight:
                    if (storeItemName == null) throw new ArgumentException("storeItemName cannot be null when type is ItemHighlight!", "storeItemName");
                    else StoreItemName = storeItemName;
                    break;
                case NotificationType.FriendRequest:
                case NotificationType.FriendAccepted:
                case NotificationType.ChatMessage:
                    // Friend and chat notifications need a username; a null value throws before
                    // Type is assigned.
                    if (!otherUsername.HasValue) throw new ArgumentException("otherUsername cannot be null when type is FriendRequest, FriendAccepted or ChatMessage!", "storeItemName");
                    else OtherUsername = otherUsername.Value;
                    break;
                case NotificationType.Reward:
                case NotificationType.HotItemReward:
                    if (rewardNotificationText == null) throw new ArgumentException("rewardContent cannot be null when type is Reward", "rewardContent");
                    else RewardNotificationText = rewardNotificationText;
                    break;
                // These types carry no payload, so MiscData stays null.
                case NotificationType.FacebookLikeRequest:
                case NotificationType.FacebookInviteRequest: break;
                // An unlisted type value throws, so no half-built notification escapes the
                // constructor.
                default: throw new ArgumentException("Unknown NotificationType!", "type");
            }

            Type = type;
            // When no time is supplied, At stays null.
            if (at.HasValue)
                At = at.Value;
            Seen = false;
        }

        public static readonly ValueComparer<Notification> Comparer =
            new ValueComparerDescending<Notification>(
                n => n.At,
                n => n.ID
            );

        public static Notification FromJsonObject(object jsonObject)
        {
            try
            {
                return BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<Notification>(jsonObject);
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the caller gets null rather than a throw.
                UnityEngine.Debug.LogError("Couldn't create a notification from JsonObject");
                UnityEngine.Debug.LogException(ex);
                return null;
            }
        }
    }
}
