/*
 * Room shared by several users, exposing its participant usernames and an invite by username, both
 * held as CaseInsensetiveString.
 */
using System;
using System.Collections.Generic;

namespace BackendService.Chat.Implementation
{
    public class GroupRoom : Room, IGroupRoom
    {
        #region IGroupRoom


        public IEnumerable<CaseInsensetiveString> Participants
        {
            get { throw new NotImplementedException(); }
        }

        public void Invite(CaseInsensetiveString username)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
