/*
 * Chat server singleton, registered through SingletonBehaviour with ChatServerAPI as its
 * interface. It exposes events for a room being subscribed or unsubscribed, and operations to get
 * a private room with one user, get a group room for a set of users, leave a group and reset.
 */
using System;
using System.Collections.Generic;
using BackendService.Implementation;

namespace BackendService.Chat.Implementation
{
    public class ChatServer : SingletonBehaviour<ChatServer, ChatServerAPI>, ChatServerAPI
    {

        #region ChatServerAPI

        public event Action<IRoom> OnRoomSubscribed;
        public event Action<IRoom> OnRoomUnSubscribed;

        #endregion
        #region ServerAPI

        public void Reset()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region ChatServerAPI


        public IPrivateRoom GetPrivateRoom(CaseInsensetiveString user)
        {
            throw new NotImplementedException();
        }

        public IGroupRoom GetGroupWith(IEnumerable<CaseInsensetiveString> users)
        {
            throw new NotImplementedException();
        }


        public void LeaveGroup(IGroupRoom groupRoom)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
