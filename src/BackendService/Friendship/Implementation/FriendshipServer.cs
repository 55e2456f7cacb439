/*
 * Acts as the singleton implementation of FriendshipServerAPI, but nothing in it does any work:
 * the three request methods are marked obsolete and return null rather than an operation, and both
 * collections are always empty.
 */
using System.Collections.Generic;

namespace BackendService.Friendship.Implementation
{
    public class FriendshipServer : BackendService.Implementation.SingletonBehaviour<FriendshipServer, FriendshipServerAPI>, FriendshipServerAPI
    {
        [System.Obsolete("Friendship system dropped.")]
        public IAsyncOperation SendFriendRequest(Request request) { return null; }

        [System.Obsolete("Friendship system dropped.")]
        public IAsyncOperation AcceptFriendRequest(Request request) { return null; }

        [System.Obsolete("Friendship system dropped.")]
        public IAsyncOperation RejectFriendRequest(Request request) { return null; }

        public IEnumerable<Request> Requests
        {
            // Each read returns a new empty array, so callers can enumerate it without checking
            // for null.
            get { return new Request[0]; }
        }
        public IEnumerable<CaseInsensetiveString> Friends
        {
            get { return new CaseInsensetiveString[0]; }
        }
    }
}
