/*
 * Facebook account that adds page-like, friend-invite and friend-list calls, each returning an
 * IAsyncOperation.
 */
namespace BackendService {
    public interface IFacebookAccount : ISocialAccount {
        IAsyncOperation LikeFacebookPage();
        IAsyncOperation InviteFriends();
        IAsyncOperation GetFriends();
    }
}
