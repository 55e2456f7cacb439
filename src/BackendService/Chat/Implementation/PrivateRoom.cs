/*
 * Room held with one other user, whose name is exposed as OtherUsername.
 */
using System;

namespace BackendService.Chat.Implementation
{
    public class PrivateRoom : Room, IPrivateRoom
    {
        #region IPrivateRoom

        public CaseInsensetiveString OtherUsername
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
