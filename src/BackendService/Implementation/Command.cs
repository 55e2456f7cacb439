/*
 * Backend commands, grouped by member-name prefix into Sockets, Users, Rewards and Notifications,
 * the same four areas as the Service enum. Each member carries a Description attribute whose short
 * text differs from the member name, so any lookup by that text must match it exactly, and
 * renaming a member leaves its text unchanged.
 */
using System.ComponentModel;

namespace BackendService.Implementation {
    public enum Command {
        [Description("au")]     SocketsAuthenticate,
		/// <summary>
		/// The text "cl" here is also used by RewardEvent.ContinuousLogIn; the two belong to
		/// different enums and must not be looked up together.
		/// </summary>
		[Description("cl")]		SocketsClose,
		[Description("tim")]	SocketsGetServerTime,
        [Description("gtUInf")]  UsersGetUserInfo,
        [Description("gtPInf")]  UsersGetPlayerInfo,
        [Description("stPInf")]  UsersSetPlayerInfo,
        [Description("stNew")]   UsersSetFirstLogIn,
        [Description("stSt")]   UsersSetStatus,
        [Description("sbSt")]    UsersSubscribePlayerStatus,
        [Description("gt")]     RewardsGet,
        [Description("dl")]     RewardsDelete,
        [Description("gtN" )]    NotificationsGetNotifications,
        [Description("newN" )]   NotificationsCreateNotification,
        [Description("stSn")]   NotificationsSetSeen,
        [Description("NCr" )]    NotificationsNotificationBeenCreated,
        [Description("SnSt")]   NotificationsSeenBeenChanged,
    }
}
