/*
 * Minimal social account contract: a login-readiness flag and the username on that service.
 */
namespace BackendService {
    public interface ISocialAccount {
        bool IsReadyToLogIn { get; }
        string SocialUsername { get; }
    }
}
