/*
 * Main backend contract covering the user session, sign-up and account recovery, player info and
 * status, version checks, and linking, sharing and user lookup through social accounts. LogIn and
 * LogOut return nothing, so a caller follows SessionStatus and reads LogInException, while most
 * other calls return an IAsyncOperation to observe.
 */
using System;

namespace BackendService {
	public interface ServerAPI {
        SignUpInfo CurrentUserInfo { get; }
        SessionStatus SessionStatus { get; }
        ISocialAccount GetMySocialAccount(SocialService serviceType);
        bool HasSocial { get; }
		void LogIn(Credentials credentials, bool kickOthers = false);
        Exception LogInException { get; }
        void LogOut();
        IAsyncOperation SignUp(SignUpInfo info);
        IAsyncOperation ResetPassword(string email);
        IAsyncOperation ResendVerificationEmail(string username, string password);
        IAsyncOperation SetFirstLogIn(bool isFirstLogIn);
        IAsyncOperation SetPlayerInfo(PlayerInfo newInfo);
        PlayerStatus MyStatus { set; get; }
        IAsyncOperation CheckForUpdates();
        IAsyncOperation TakeScreenshot();
        IAsyncOperation RefreshMySocialAccounts();
        /// <summary>
        /// This is the only call here returning an ICancelableAsyncOperation, so it alone can be
        /// cancelled.
        /// </summary>
        ICancelableAsyncOperation GetSocialAccount(SocialService serviceType);
        IAsyncOperation SignUpSocialAccount(ISocialAccount account, SignUpInfo info);
        IAsyncOperation LinkCurrentUserToSocialAccount(ISocialAccount account);
        /// <summary>
        /// image defaults to null, so a text-only share passes just the text.
        /// </summary>
        IAsyncOperation ShareOnSocial(string text, byte[] image = null);
        IAsyncOperation FindUserByUsername(string username);
        IAsyncOperation FindUserByEmail(string email);
	}
}
