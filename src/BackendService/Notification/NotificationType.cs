/*
 * Kinds of notification, each tagged with a short Description text that differs from the member
 * name.
 */
using System.ComponentModel;

namespace BackendService.Notification {
	public enum NotificationType {
        [Description("wpn")] WeaponHighlight,
        [Description("pUp")] PowerUpHighlight,
        [Description("cst")] CustomizationHighlight,
        [Description("frRq")] FriendRequest,
        [Description("frAc")] FriendAccepted,
        [Description("cht")] ChatMessage,
        /// <summary>
        /// The text "rwd" is also the Description of Service.Rewards, so a lookup by text must know
        /// which enum it targets.
        /// </summary>
        [Description("rwd")] Reward,
        [Description("hot")] HotItemReward,
        [Description("fbL")] FacebookLikeRequest,
        [Description("fbI")] FacebookInviteRequest
	}
}
