/*
 * Holds a friend request's target user name and message, and forwards Send, Accept and Reject to
 * the FriendshipServer held by ServerHelper, passing itself and returning that call's result
 * unchanged.
 */
namespace BackendService.Friendship
{
    public class Request
    {
        public CaseInsensetiveString friendUserName;
        public string message;
        public Request()
        {
        }
        public IAsyncOperation Send()
        {
            return ServerHelper.FriendshipServer.SendFriendRequest(this);
        }
        public IAsyncOperation Accept()
        {
            return ServerHelper.FriendshipServer.AcceptFriendRequest(this);
        }
        public IAsyncOperation Reject()
        {
            return ServerHelper.FriendshipServer.RejectFriendRequest(this);
        }
    }
}
