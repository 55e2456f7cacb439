/*
 * Abstract base for chat rooms implementing IRoom. It offers a read-only message list, sending a
 * message, fetching older messages with a flag for whether they have arrived, and an event
 * carrying the room, an int and the message.
 */
using System;
using System.Collections.ObjectModel;

namespace BackendService.Chat.Implementation
{
    public abstract class Room : IRoom
    {
        #region IRoom

        public event Action<IRoom, int, Message> OnMessageReceived;

        public ReadOnlyCollection<Message> Messages
        {
            get { throw new NotImplementedException(); }
        }

        public void SendMessage(string messageContent)
        {
            throw new NotImplementedException();
        }

        public void ReceiveOldMessages()
        {
            throw new NotImplementedException();
        }

        public bool ReceivedOldMessages
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
