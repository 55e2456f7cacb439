/*
 * Group chat room: an IRoom with a participant list that can invite more users by name.
 */
using System.Collections.Generic;

namespace BackendService.Chat {
    public interface IGroupRoom : IRoom {
        IEnumerable<CaseInsensetiveString> Participants { get; }
        void Invite(CaseInsensetiveString username);
    }
}
