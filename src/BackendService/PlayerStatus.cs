/*
 * Player presence states, each with a Description text.
 */
using System.ComponentModel;

namespace BackendService {
	public enum PlayerStatus {
		/// <summary>
		/// Unknown is 0 and the default, yet its Description reads Pending rather than its name.
		/// </summary>
		[Description("Pending")]                Unknown,
		[Description("Offline")]                Offline,
		[Description("Online")]                 Online,
		[Description("In Saloon")]              InSaloon,
		[Description("In Battle")]              InBattle
	}
}
