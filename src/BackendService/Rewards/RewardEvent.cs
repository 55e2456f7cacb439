/*
 * Events that earn rewards, with short Description texts.
 */
using System.ComponentModel;

namespace BackendService.Rewards {
    public enum RewardEvent {
        /// <summary>
        /// Unknown is 0, the default, and the only member without a Description.
        /// </summary>
        Unknown,
        [Description("cl")] ContinuousLogIn,
        [Description("ncl")] NonContinuousLogIn,
        [Description("fbl")] FacebookLike,
        [Description("fbi")] FacebookInvite
    }
}
