using BackendService.Chat;
using UnityEngine;

/// <summary>
/// The chat test scene's window for one chat room; ChatManager makes one per subscribed room. The
/// room's messages show in its text list as "sender: text", at the index the room gives them (-1
/// appends).
/// </summary>
public class RoomWindow : MonoBehaviour
{
	public UISortedTextList textList;
	public IRoom ConnectedRoom;

	/// <summary>Shows what the room holds, then asks once for its older messages; they come through PutMessage.</summary>
	public void GetOldMessages()
	{
		foreach (var message in ConnectedRoom.Messages)
			PutMessage(ConnectedRoom, -1, message);
		if (!ConnectedRoom.ReceivedOldMessages)
			ConnectedRoom.ReceiveOldMessages();
	}

	public void PutMessage(IRoom room, int index, Message message)
	{
		string line = message.FromUsername + ": " + message.MessageContent;
		if (index < 0)
			textList.Add(line);
		else
			textList.Insert(index, line);
	}
}
