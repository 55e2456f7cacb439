using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CloudConnect : PhotonSingleton<CloudConnect> {
#if UNITY_EDITOR
    public static bool EnableDebugMessages = true;
#else
    public static bool EnableDebugMessages = false;
#endif

    #region ConnectMethods
    public static void DebugPhoton(string msg) {
        if (EnableDebugMessages)
            Debug.Log("[PHOTON] " + msg);
    }
    #endregion

    private RoomInfo[] rooms;
    private PhotonPlayer[] otherPlayers;
    private string roomName = string.Empty;
    private State state = State.OFFLINE;
    private static int MAXIMUM_PLAYERS_PER_ROOM = 10;

    protected override void OnConstruct() {
        DontDestroyOnLoad(gameObject);
    }

    public void Connect(PlayerInfo info) {
        PhotonNetwork.playerName = info.userName;

        var setting = new Hashtable();
        setting.Add("isBusy", false);
        setting.Add("userName", info.userName);
        setting.Add("level", info.level);
        setting.Add("experience", info.experience);
        setting.Add("group", info.group);
        setting.Add("gender", info.Gender);
        PhotonNetwork.SetPlayerCustomProperties(setting);

        otherPlayers = null;
        rooms = null;

        ConnectToMasterServer();
        StartCoroutine(ChooseRoom());
    }

    public void Connect() {
        Connect(InfoHolder.GetPlayerInfo());
    }

    public string GetRoomName() {
        return roomName;
    }

    public RoomInfo[] GetRooms() {

        rooms = PhotonNetwork.GetRoomList();

        return rooms;
    }

    public PhotonPlayer[] GetOtherPlayers() {

        otherPlayers = PhotonNetwork.otherPlayers;

        return otherPlayers;
    }

    public PhotonPlayer GetCorrespondingPhotonPlayer(string name) {
        foreach (var player in PhotonNetwork.playerList) {
            if (player.name == name)
                return player;
        }

        return new PhotonPlayer(false, 0, "TEMP");
    }

    public string[] GetOtherPlayersNames() {
        otherPlayers = PhotonNetwork.otherPlayers;

        var result = new string[otherPlayers.Length];

        for (int i = 0; i < otherPlayers.Length; i++) {
            result[i] = otherPlayers[i].name;
        }

        return result;
    }

    private void ConnectToMasterServer() {
        PhotonNetwork.ConnectUsingSettings("1.0");
    }

    IEnumerator ChooseRoom() {
        while (rooms == null)
            yield return 0;

        ChooseRoom(rooms);
    }

    int FindPlayerGroup(int level) {
        if (level >= 1 && level <= 6) {
            return 1;
        } else if (level >= 7 && level <= 15) {
            return 2;
        } else if (level >= 16 && level <= 24) {
            return 3;
        } else if (level >= 25 && level <= 32) {
            return 4;
        } else if (level >= 33 && level <= 41) {
            return 5;
        }

        return 6;
    }
    void ChooseRoom(RoomInfo[] rooms) {
        var playerGroup = -1;

        Hashtable roomSetting = null;

        var info = InfoHolder.GetPlayerInfo();

        info.group = FindPlayerGroup(info.level);

        foreach (var r in rooms) {
            if (r.playerCount < r.maxPlayers) {
                roomSetting = r.customProperties;
                if (roomSetting != null && roomSetting.ContainsKey("group")) {
                    playerGroup = (int)roomSetting["group"];

                    if (info.group == playerGroup) {
                        roomName = r.name;
                        PhotonNetwork.JoinRoom(r);
                        return;
                    }
                }
            }
        }

        roomName = "Room_" + rooms.Length;
        roomSetting = new Hashtable();
        roomSetting.Add("group", info.group);
        // Create room if we did not find
        PhotonNetwork.CreateRoom(null, true, true, MAXIMUM_PLAYERS_PER_ROOM, roomSetting, new string[] { "group" });
        return;
    }

    //Disconnect the network, this can be used to exit the current game
    public void Disconnect() {
        StopAllCoroutines();
        PhotonNetwork.Disconnect();
        otherPlayers = null;
        rooms = null;
        roomName = string.Empty;
        state = State.OFFLINE;
    }

    public bool IsOffline() {
        return state == State.OFFLINE;
    }

    public bool IsConnected() {
        return state != State.OFFLINE;
    }

    public bool IsInRoom() {
        return state == State.ROOM;
    }

    public bool IsInLobby() {
        return state == State.LOBBY;
    }

    // ***Photon Call backs***
    private void OnCreatedRoom() {
        DebugPhoton("We have created a room.");
    }

    private void OnJoinedRoom() {
        DebugPhoton("We have joined a room.");
        otherPlayers = PhotonNetwork.otherPlayers;
        state = State.ROOM;
    }

    private void OnLeftRoom() {
        DebugPhoton("This client has left a game room.");
        if (!UnitySingleton<SceneTraversal>.Instance.IsCurrentScene(Scenes.TutorialScene) &&
            !UnitySingleton<SceneTraversal>.Instance.IsCurrentScene(Scenes.OutOfAppOperationScene)) {
            ServerHelper.Server.LogOut();
            UnitySingleton<SceneTraversal>.Instance.MoveToLoginScene();
        }
    }
    private void OnPhotonCreateRoomFailed() {
        DebugPhoton("A CreateRoom call failed, most likely the room name is already in use.");
        ServerHelper.Server.LogOut();
        UnitySingleton<SceneTraversal>.Instance.MoveToLoginScene();
    }

    private void OnPhotonJoinRoomFailed() {
        DebugPhoton("A JoinRoom call failed, most likely the room name does not exist or is full.");
    }

    private void OnPhotonRandomJoinFailed() {
        DebugPhoton("A JoinRandom room call failed, most likely there are no rooms available.");
    }

    private void OnJoinedLobby() {
        DebugPhoton("We joined the lobby.");
        state = State.LOBBY;
    }

    private void OnLeftLobby() {
        DebugPhoton("We left the lobby.");
        state = State.OFFLINE;
    }

    private void OnReceivedRoomList() {
        rooms = PhotonNetwork.GetRoomList();
        DebugPhoton("We received a new room list, total rooms: " + rooms.Length);
    }

    private void OnReceivedRoomListUpdate() {
        rooms = PhotonNetwork.GetRoomList();
        DebugPhoton("We received a room list update, total rooms now: " + rooms.Length);
    }

    private void OnMasterClientSwitched(PhotonPlayer newMaster) {
        DebugPhoton("The old masterclient left, we have a new masterclient: " + newMaster);
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info) {
        DebugPhoton("New object instantiated by " + info.sender);
    }

    public void OnDisconnectedFromPhoton() {
        state = State.OFFLINE;
        if (!UnitySingleton<SceneTraversal>.Instance.IsCurrentScene(Scenes.TutorialScene) &&
            !UnitySingleton<SceneTraversal>.Instance.IsCurrentScene(Scenes.OutOfAppOperationScene)) {
            ServerHelper.Server.LogOut();
            UnitySingleton<SceneTraversal>.Instance.MoveToLoginScene();
        }
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player) {
        DebugPhoton("Player disconnected: " + player);

        otherPlayers = PhotonNetwork.otherPlayers;
    }
}
