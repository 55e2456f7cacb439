/*
 * Draws an immediate-mode panel, 400 pixels wide, on the left edge of the screen. It lists every
 * friend from the friendship server, each with a Chat button and an "Invite to this room" button.
 * Chat asks the ChatManager to display the private room with that friend. Invite acts only when
 * the current chat room is a group room. The list collapses and expands the same way, switching
 * the scroll view's height between 1 and 400 pixels.
 */
using UnityEngine;
using BackendService;
using BackendService.Chat;

public class FriendsGUI : MonoBehaviour
{
    Vector2 scrollPosition;
    bool expanded;

    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(0, 0, 400, Screen.height));
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUI.skin.box, GUILayout.Width(400), GUILayout.Height(expanded ? 400 : 1));
        // The list is rebuilt from the server's Friends collection on every OnGUI call.
        foreach (CaseInsensetiveString friend in ServerHelper.FriendshipServer.Friends)
        {
            GUILayout.BeginHorizontal(GUI.skin.box);
            GUILayout.Label(friend);
            if(GUILayout.Button("Chat" , GUILayout.Width(75)))
            {
                ChatWith(friend);
            }
            if(GUILayout.Button("Invite to this room" , GUILayout.Width(150)))
            {
                InviteToCurrentRoom(friend);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        if (!expanded)
        {
            if (GUILayout.Button("Expand"))
                expanded = true;
        }
        else
        {
            if (GUILayout.Button("Collapse"))
                expanded = false;
        }
        GUILayout.EndArea();
    }

    /// <summary>
    /// If the current room is null or is a private room, the "is" test fails and the click does
    /// nothing.
    /// </summary>
    void InviteToCurrentRoom(CaseInsensetiveString friend)
    {
        IRoom room = ChatManager.Instance.CurrentRoom;
        if (room is IGroupRoom)
        {
            ((IGroupRoom)room).Invite(friend);
        }
    }

    void ChatWith(CaseInsensetiveString friend)
    {
        // The private room for the friend is fetched from the chat server and handed to the
        // ChatManager to show.
        ChatManager.Instance.DisplayRoom(ServerHelper.ChatServer.GetPrivateRoom(friend));
    }
}
