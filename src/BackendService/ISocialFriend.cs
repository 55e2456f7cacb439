/*
 * Friend from a social service, with a name and an asynchronously fetched picture.
 */
namespace BackendService {
    public interface ISocialFriend {
        string Name { get; }
        SocialService SocialService { get; }
        IAsyncOperation ReceivePicture();
    }
}
