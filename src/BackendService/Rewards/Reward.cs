/*
 * Models rewards as an abstract base with one subclass per RewardEvent. FromJsonObject reads the
 * "ev" key to pick the concrete type and then deserializes the whole object as that type through
 * the server singleton. Each subclass reads the shared MiscData payload as a number when its event
 * carries one. Input that is not a JsonObject, or an unrecognised event, is logged and gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJsonLibrary;

namespace BackendService.Rewards
{
    [DataContract]
    public abstract class Reward
    {
        [DataMember("id")]
        internal int ID { get; private set; }

        [DataMember("ev")]
        public RewardEvent Event { get; protected set; }

        [DataMember("at")]
        public DateTime At { get; protected set; }

        /// <summary>
        /// Event-specific payload, read as an integer by the subclasses that need it.
        /// </summary>
        [DataMember("d")]
        protected object MiscData;

        protected Reward() { }

        public static Reward FromJsonObject(object obj)
        {
            JsonObject jsonObject = obj as JsonObject;
            if (jsonObject == null)
            {
                UnityEngine.Debug.LogError("trying to deserialize from an invalid object!");
                return null;
            }

            Reward result = null;
            // If "ev" is not a string, "as string" yields null before the enum lookup.
            switch (EnumDesc<RewardEvent>.GetValueOrDefault(jsonObject["ev"] as string))
            {
                case RewardEvent.ContinuousLogIn:
                    result = BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<ContinuousLogInReward>(jsonObject);
                    break;
                case RewardEvent.NonContinuousLogIn:
                    result = BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<NonContinuousLogInReward>(jsonObject);
                    break;
                case RewardEvent.FacebookLike:
                    result = BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<FacebookLikeReward>(jsonObject);
                    break;
                case RewardEvent.FacebookInvite:
                    result = BackendService.Implementation.Server.ServerSingleton.DeserializeJsonObject<FacebookInviteReward>(jsonObject);
                    break;
                // Unknown events log the full raw object and return null, which RewardsFetcher
                // then filters out.
                default:
                    {
                        UnityEngine.Debug.LogError("Invalid Reward Received:\n" + obj.ToString());
                        return null;
                    }
            }

            return result;
        }
    }
    
    [DataContract]
    public class ContinuousLogInReward : Reward
    {
        public ContinuousLogInReward() {}
        /// <summary>
        /// Convert.ToInt32 accepts whatever numeric type the JSON parser produced, and it turns a
        /// null payload into 0.
        /// </summary>
        public int DaysStreak { get { return Convert.ToInt32(MiscData); } }
    }

    [DataContract]
    public class NonContinuousLogInReward : Reward
    {
        public NonContinuousLogInReward() {}
        public int DaysAbscent { get { return Convert.ToInt32(MiscData); } }
    }

    [DataContract]
    public class FacebookLikeReward : Reward
    {
        /// <summary>
        /// Carries no payload, so it has no accessor.
        /// </summary>
        public FacebookLikeReward() {}
    }
    
    [DataContract]
    public class FacebookInviteReward : Reward
    {
        public FacebookInviteReward() {}
        /// <summary>
        /// Same conversion as DaysStreak.
        /// </summary>
        public int FriendsCount { get { return Convert.ToInt32(MiscData); } }
    }
}
