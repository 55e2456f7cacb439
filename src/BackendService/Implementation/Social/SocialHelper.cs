/*
 * Holds the backend endpoints and the PID pattern shared by the social operations. SignInUrl is a
 * format string whose {0} takes the network name, as the account fetchers fill it.
 */
using System.Text.RegularExpressions;


namespace BackendService.Implementation.Social
{
	public static class SocialHelper
	{
		// Support URLs:
        public const string CreatePidUrl = "https://www.backend.example/CreatePID.php";
        public const string SignInUrl = "https://www.backend.example/{0}/StartSignIn.php";
		public const string GetUserInfoUrl = "https://www.backend.example/GetUserInfo.php";
		public const string LinkToUserUrl = "https://www.backend.example/LinkSocialToUser.php";
        public const string ShareUrl = "https://www.backend.example/Share.php";

		/// <summary>
		/// A PID is valid only as exactly 32 hexadecimal characters, upper or lower case, with
		/// nothing before or after them.
		/// </summary>
		public static Regex PidRegex = new Regex(@"^[0-9A-Fa-f]{32}$");

		#region Facebook Urls
		public const string FacebookLikeVerifyUrl = "https://www.backend.example/Facebook/GetIsFan.php";

		public const string FacebookPageUrl = "https://www.facebook.com/ExamplePage";

		public const string FacebookInviteToAppUrl = "https://www.backend.example/Facebook/Invite/InviteToApp.php";
		
		public const string FacebookGetFriendsUrl = "https://www.backend.example/Facebook/GetFriends.php";
		#endregion
	}
}
