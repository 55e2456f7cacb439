/*
 * Login state of the session; NotLoggedIn is 0 and the default.
 */
namespace BackendService {
    public enum SessionStatus { NotLoggedIn, LoggedIn, LoggingIn }
}
