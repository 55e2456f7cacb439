/*
 * Contract for a chat backend that hands out private and group rooms, lets the user leave a group,
 * and raises events as rooms are subscribed or unsubscribed.
 */
using System;
using System.Collections.Generic;

namespace BackendService.Chat {
	public interface ChatServerAPI {
        event Action<IRoom> OnRoomSubscribed;
        event Action<IRoom> OnRoomUnSubscribed;
        void Reset();
        IPrivateRoom GetPrivateRoom(CaseInsensetiveString user);
        IGroupRoom GetGroupWith(IEnumerable<CaseInsensetiveString> users);
        void LeaveGroup(IGroupRoom groupRoom);
    }
}
