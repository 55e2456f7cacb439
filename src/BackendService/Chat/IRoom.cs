/*
 * Shared chat room contract: a read-only message list, a send call, a request for older messages
 * with a flag for it, and an event per arriving message.
 */
using System;
using System.Collections.ObjectModel;

namespace BackendService.Chat {
    public interface IRoom {
        event Action<IRoom, int, Message> OnMessageReceived;
        ReadOnlyCollection<Message> Messages { get; }
        void SendMessage(string messageContent);
        void ReceiveOldMessages();
        bool ReceivedOldMessages { get; }
    }
}
