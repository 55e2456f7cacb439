using System;
using System.Collections.Generic;

namespace BackendService.Chat
{
    public class Message
    {
        /// <summary>
        /// Orders by send time. The key reads SentAt.Value, so comparing a message whose SentAt is
        /// null throws InvalidOperationException.
        /// </summary>
        public static readonly ValueComparer<Message> Comparer =
            new ValueComparer<Message>(msg => msg.SentAt.Value);

        /// <summary>
        /// Argument order (content, username, id, time) differs from the property order below.
        /// </summary>
        public Message(string messageContent, string fromUsername, string id, DateTime? sentAt)
        {
            ID = id;
            MessageContent = messageContent;
            FromUsername = (CaseInsensetiveString)fromUsername;
            SentAt = sentAt;
        }

        /// <summary>
        /// The id of the message.
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// Gets the message content.
        /// </summary>
        public string MessageContent { get; set; }
        /// <summary>
        /// The username which sent this message.
        /// </summary>
        public CaseInsensetiveString FromUsername { get; private set; }
        /// <summary>
        /// The time when the message was sent.
        /// </summary>
        public DateTime? SentAt { get; private set; }
    }
}
