/*
 * Connects the chat server's private rooms to the saloon chat UI. On Start it subscribes to new
 * room subscriptions and hooks each private room's message event, so every message passes through
 * OnSystemMessageReceived. That method recognises challenge invite and accept messages by their
 * header prefix, raises the matching event when the message is fresh and came from someone else,
 * and replaces the text with a readable line. Each message then goes either into the visible
 * private list or into a notification. Setting OtherUsername loads the room with that user, and
 * assigning CurrentRoom shows the name label and replays the room's messages. Sending always goes
 * through the current room.
 */
using BackendService.Chat;
using System;
using UnityEngine;

public class PrivateChatWrapper : MonoBehaviour
{
	public UILabel PlayerNameLabel;


	/// <summary>
	/// The SaloonChatInput on the same GameObject; private lines are written into its private list
	/// by calling UpdateTextList with privateMsg set to true.
	/// </summary>
	private SaloonChatInput chatInput;

	private CaseInsensetiveString otherUsername;

	private IPrivateRoom currentRoom;

	/// <summary>
	/// Invite and accept messages older than this are still rewritten for display, but they raise
	/// no event. Age is measured against DateTime.Now when the message arrives.
	/// </summary>
	private static readonly TimeSpan ChallengeTimeout = new TimeSpan(0, 0, 15);

	/// <summary>
	/// Sent on its own as a challenge invite and matched only as an opaque prefix.
	/// </summary>
	private const string ChallengeInviteHeader = "SSBjaGFsbGVuZ2UgeW91IQ==\n";

	/// <summary>
	/// Sent followed directly by a room name; the receiver takes everything after the header as
	/// that name.
	/// </summary>
	private const string ChallengeAcceptHeader = "SSBhY2NlcHQgY2hhbGxlbmdlIQ==\n";

	public event Action<Message> OnChallengeInvite;

	public event Action<Message, string> OnChallengeAccepted;

	// Use this for initialization
	private void Start()
	{
		// Every room the chat server subscribes to from now on is passed to OnNewPrivateChat.
		ServerHelper.ChatServer.OnRoomSubscribed += this.OnNewPrivateChat;
		this.chatInput = base.GetComponent<SaloonChatInput>();
		// The label stays hidden until CurrentRoom is given a non-null room.
		this.PlayerNameLabel.gameObject.SetActive(false);
	}

	private void OnNewPrivateChat(IRoom room)
	{
		IPrivateRoom privateRoom = room as IPrivateRoom;
		// Any room that is not private makes the handler throw inside the chat server's event.
		if (privateRoom == null)
		{
			throw new NotSupportedException("Group Chat is Not Allowed In This Game");
		}
		privateRoom.OnMessageReceived += this.OnSystemMessageReceived;
	}

	private void OnSystemMessageReceived(IRoom sender, int index, Message msg)
	{
		// Ordinal prefix match, so the header must open the message byte for byte.
		if (msg.MessageContent.StartsWith(ChallengeInviteHeader, StringComparison.Ordinal))
		{
			// A message with no SentAt gets a null age and therefore never raises either event.
			Nullable<DateTime> sentAt = msg.SentAt;
			Nullable<TimeSpan> age;
			if (!sentAt.HasValue)
			{
				age = null;
			}
			else
			{
				// A message sent 10 s ago has an age of 10 s, which is under the 15 s timeout, so
				// it can raise the event; at 20 s it cannot.
				age = DateTime.Now - sentAt.Value;
			}
			// The current user's own invite is skipped so that a sender never reacts to its own
			// challenge.
			if (age.HasValue && 
                age.Value < PrivateChatWrapper.ChallengeTimeout && 
                msg.FromUsername != ServerHelper.Server.CurrentUserInfo.Username && 
                this.OnChallengeInvite != null)
			{
				this.OnChallengeInvite(msg);
			}
			msg.MessageContent = "I sent challenge invite";
		}
		if (msg.MessageContent.StartsWith(ChallengeAcceptHeader, StringComparison.Ordinal))
		{
			Nullable<DateTime> sentAt = msg.SentAt;
			Nullable<TimeSpan> age;
			if (!sentAt.HasValue)
			{
				age = null;
			}
			else
			{
				age = DateTime.Now - sentAt.Value;
			}
			if (age.HasValue && 
                age.Value < PrivateChatWrapper.ChallengeTimeout && 
                msg.FromUsername != ServerHelper.Server.CurrentUserInfo.Username && 
                this.OnChallengeAccepted != null)
			{
				// For content made of the accept header followed by "p1_p2", the handler receives
				// "p1_p2".
				this.OnChallengeAccepted(msg, msg.MessageContent.Substring(ChallengeAcceptHeader.Length));
			}
			msg.MessageContent = "I accept challenge";
		}
		// Passing -1 makes UpdateTextList append the line, so the index supplied by the room event
		// is not used here.
		this.OnMessageReceived(sender, -1, msg);
	}

	public CaseInsensetiveString OtherUsername
	{
		get
		{
			return this.otherUsername;
		}
		// An unchanged name does nothing. A null or empty name clears CurrentRoom; any other name
		// fetches that user's private room from the chat server.
		set
		{
			if (this.otherUsername == value)
			{
				return;
			}
			this.otherUsername = value;
			if (string.IsNullOrEmpty(value))
			{
				this.CurrentRoom = null;
			}
			else
			{
				this.CurrentRoom = ServerHelper.ChatServer.GetPrivateRoom(this.otherUsername);
			}
		}
	}

	public IPrivateRoom CurrentRoom
	{
		get
		{
			return this.currentRoom;
		}
		// The same room does nothing. A null room hides the label. Any other room shows the styled
		// name, asks for old messages once, and then appends every message the room currently
		// holds to the private list.
		set
		{
			if (this.currentRoom == value)
			{
				return;
			}
			this.currentRoom = value;
			if (this.currentRoom == null)
			{
				this.PlayerNameLabel.gameObject.SetActive(false);
				return;
			}
			this.PlayerNameLabel.gameObject.SetActive(true);
			this.PlayerNameLabel.text = this.StylizeName(this.currentRoom.OtherUsername);
			if (!this.currentRoom.ReceivedOldMessages)
			{
				this.currentRoom.ReceiveOldMessages();
			}
			foreach (Message current in this.currentRoom.Messages)
			{
				this.chatInput.UpdateTextList(current.FromUsername, current.MessageContent, true);
			}
		}
	}

	/// <summary>
	/// Puts an NGUI colour tag made from GetNameColor before the name: yellow for the current user,
	/// green for a friend and red otherwise.
	/// </summary>
	private string StylizeName(CaseInsensetiveString username)
	{
		return "[" + Utils.ColorToHex(SaloonChatInput.GetNameColor(username)) + "]" + username;
	}

	/// <summary>
	/// Lines for the room on screen go straight into the list. For any other room, a notification
	/// is made only when that user has no unseen chat notification and the message is not the
	/// current user's own, so a burst of messages yields one notification.
	/// </summary>
	private void OnMessageReceived(IRoom sender, int index, Message message)
	{
		if (this.CurrentRoom == sender)
		{
			this.AddMessage(index, message);
		}
		else if (!this.IsThereNotificationFor(((IPrivateRoom)sender).OtherUsername) && message.FromUsername != ServerHelper.Server.CurrentUserInfo.Username)
		{
			this.NotifyForNewMessage(message);
		}
	}

	private bool IsThereNotificationFor(CaseInsensetiveString otherUsername)
	{
		return UnitySingleton<NotificationsPanelManager>.Instance.Notifications.Exists((BackendService.Notification.Notification n) => !n.Seen && n.Type == BackendService.Notification.NotificationType.ChatMessage && n.OtherUsername == otherUsername);
	}

	private void NotifyForNewMessage(Message message)
	{
		BackendService.Notification.Notification notification = new BackendService.Notification.Notification(BackendService.Notification.NotificationType.ChatMessage, null, new CaseInsensetiveString?(message.FromUsername), null, message.SentAt);
		// The server call is started without being awaited, and the panel receives the
		// notification at once.
		ServerHelper.NotificationServer.AddNewNotification(notification).Start();
		UnitySingleton<NotificationsPanelManager>.Instance.PushNotification(notification);
	}

	public void AddMessage(int index, Message message)
	{
		// An index of -1 appends the line; any other value inserts it counted back from the end of
		// the list.
		this.chatInput.UpdateTextList(message.FromUsername, message.MessageContent, true, index);
	}

	public void SendChatMessage(string messageContent)
	{
		// Sends through the room set by OtherUsername or CurrentRoom, so one of them must already
		// point at a room.
		this.currentRoom.SendMessage(messageContent);
	}

	public void SendChallengeInvite()
	{
		this.SendChatMessage(ChallengeInviteHeader);
	}

	public void SendChallengeAccept(string roomName)
	{
		// The room name is appended directly after the header, which is the form
		// OnSystemMessageReceived splits apart.
		this.SendChatMessage(ChallengeAcceptHeader + roomName);
	}
}
