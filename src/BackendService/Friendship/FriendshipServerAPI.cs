/*
 * Friendship backend contract: sending, accepting and rejecting a Request each return an
 * IAsyncOperation, while pending requests and friends are read as plain sequences.
 */
using System.Collections.Generic;

namespace BackendService.Friendship {
    public interface FriendshipServerAPI {
        IAsyncOperation SendFriendRequest(Request request);
        IAsyncOperation AcceptFriendRequest(Request request);
        IAsyncOperation RejectFriendRequest(Request request);
        IEnumerable<Request> Requests { get; }
        IEnumerable<CaseInsensetiveString> Friends { get; }
    }
}
