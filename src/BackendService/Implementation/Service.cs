using System.ComponentModel;

namespace BackendService.Implementation {
    /// <summary>
    /// Backend service areas, each tagged with a short Description text that differs from its name.
    /// </summary>
    public enum Service {
		[Description("s")]			Sockets,
		[Description("usr")]		Users,
        [Description("not")]        Notifications,
		[Description("rwd")]		Rewards
	}
}
