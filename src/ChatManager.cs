/*
 * Manages group chat windows. PrepareChat subscribes to the chat server once, and each subscribed
 * room then gets a RoomWindow plus a toggle button stacked under buttonsAnchor. The button list is
 * used to find and show a room's window. An OnGUI dialog lets the user pick friends to start a new
 * group chat.
 */
using System.Collections.Generic;
using System.Linq;
using BackendService.Chat;
using UnityEngine;

public class ChatManager : MonoBehaviour
{
	#region members
	ChatServerAPI chatServer;
	public static ChatManager Instance;
	public RoomWindow roomWindowPrefab;
	public UIToggledObjects changeRoomPrefab;
	public Transform buttonsAnchor;
	/// <summary>
	/// Local Y of the next room button; each new button takes this value and then raises it by 60.
	/// </summary>
	float nextButtonY = 100;
	bool chatPrepared = false;
	List<RoomActivateButton> activateButtons = new List<RoomActivateButton>();
	#endregion members

	#region instance methods
	public void PrepareChat()
	{
		// Guards against subscribing the handlers twice when DisplayChat is called again.
		if(chatPrepared)
			return; // chat already prepared

		// Instance is set only here, so it stays null until chat is prepared.
		Instance = this;
		
		chatPrepared = true;
		chatServer = ServerHelper.ChatServer;
		chatServer.OnRoomSubscribed += CreateRoomWindow;
		chatServer.OnRoomUnSubscribed += room => Debug.LogError("ROOM UNSUBSCRIBED! " + room.ToString());
	}

	void CreateRoomWindow(IRoom room)
	{
		// instantiate window
		var window = (RoomWindow)Instantiate(roomWindowPrefab);
		// instantiate button
		var activateButton = (UIToggledObjects)Instantiate(changeRoomPrefab);
        var activateCmp = activateButton.GetComponent<RoomActivateButton>();
        // The button's first activate slot is then given the window, which links toggling the
        // button to that room's window.
        activateButtons.Add(activateCmp);
		// add toggle link to the window
		activateButton.activate[0] = window.gameObject;
		// update window position and scale
		window.transform.parent = transform;
		// Copies the prefab's local position and scale after reparenting, so the window keeps the
		// prefab's layout under this object.
		window.transform.localPosition = roomWindowPrefab.transform.localPosition;
		window.transform.localScale = roomWindowPrefab.transform.localScale;
		// connect to the room
        window.ConnectedRoom = room;
        activateCmp.room = room;
		// update button position and scale
		activateButton.transform.parent = buttonsAnchor;
		activateButton.transform.localScale = changeRoomPrefab.transform.localScale;
		
		// The first button goes at Y 100, the second at 160, the third at 220, all at X -122.
		var pos = new Vector3(-122,nextButtonY,0);
		nextButtonY +=60;
		activateButton.transform.localPosition = pos;
        window.Invoke(window.GetOldMessages,0);
        room.OnMessageReceived += window.PutMessage;
		// pass room name to the button
		activateButton.GetComponentInChildren<UILabel>().text = room.ToString();
	}



    public void DisplayRoom(IRoom room)
    {
        // Does nothing when no button belongs to the given room.
        var displayingButton = activateButtons.Where(button => button.room == room).FirstOrDefault();
        if (displayingButton != null)
            displayingButton.Toggle();
    }

	#region gui 
	bool showCreateRoom = false;
	Vector2 scrollPos;
	Dictionary<CaseInsensetiveString, bool> friendsSelection;

	void ShowCreateRoomDialog()
	{
		showCreateRoom = true;
		friendsSelection = new Dictionary<CaseInsensetiveString, bool>();
	}

	void OnGUI()
	{
		if(!showCreateRoom)
		{
			if(GUI.Button(new Rect(Screen.width-150, Screen.height-30, 150, 30), "New Group Chat..."))
				ShowCreateRoomDialog();
			return;
		}

		GUILayout.BeginArea(new Rect(Screen.width/3, Screen.height/2-150, Screen.width/3, 300), GUI.skin.box);
		scrollPos = GUILayout.BeginScrollView(scrollPos);
		foreach(var f in ServerHelper.FriendshipServer.Friends)
		{
			GUILayout.BeginHorizontal(GUI.skin.box);
			// Friends first seen in this dialog default to unselected.
			if (!friendsSelection.ContainsKey(f)) friendsSelection[f] = false;
			friendsSelection[f] = GUILayout.Toggle(friendsSelection[f], f);
			GUILayout.EndHorizontal();
		}
		GUILayout.EndScrollView();
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("OK"))
		{
			// Only friends toggled on are passed to the server, and the dialog closes either way.
			ChatWith(ServerHelper.FriendshipServer.Friends.Where(f => friendsSelection[f]));
			showCreateRoom = false;
		}
		GUILayout.Space(50);
		if(GUILayout.Button("Cancel"))
		{
			showCreateRoom = false;
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	void ChatWith(IEnumerable<CaseInsensetiveString> participants)
	{
		chatServer.GetGroupWith(participants);
	}
	#endregion gui	

    /// <summary>
    /// Uses the first button whose UIToggle is on.
    /// </summary>
    public IRoom CurrentRoom { get  {return activateButtons.FirstOrDefault(b => b.GetComponent<UIToggle>().value).room; }}
    #endregion instance methods
}
