// Stand-in for Photon PUN 1.x's PhotonNetwork (Photon PUN and the Photon cloud are not available here),
// with the members the game calls. It talks JSON over a WebSocket to the relay in stubs/Servers
// (ws://BACKEND_ADDRESS/photon, see PhotonRelay.cs for the messages): connect, lobby and room list, rooms
// with players and custom properties, RPCs and serialize streams with interest groups. Whatever arrives
// is handled on the main thread at the next frame start (EnginePlayer.Post), and PUN's callbacks
// (OnJoinedRoom, OnPhotonPlayerConnected...) go by message name to every live behaviour.
// offlineMode runs locally: an offline room, RPCs to All or to the local player run at once, no server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	enum State { Disconnected, Connecting, Connected }

	class PendingRpc
	{
		public int view;
		public string method;
		public object[] args;
		public PhotonPlayer sender;
		public double received;
	}

	const double PendingRpcLifetime = 10;
	static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
	static readonly PhotonPlayer local = new PhotonPlayer(true, -1, "");
	static readonly Dictionary<int, PhotonPlayer> actors = new Dictionary<int, PhotonPlayer>();
	static readonly HashSet<int> receivingGroups = new HashSet<int>();
	static readonly List<PendingRpc> pending = new List<PendingRpc>();
	static WebSocketSharp.WebSocket socket;
	static State state;
	static bool offline;
	static string roomName;
	static int masterId;
	static int lastViewSubId;
	static RoomInfo[] roomList = new RoomInfo[0];

	#region Members the game calls
	/// <summary>True once connected to the relay (in the lobby or a room), and always in offline mode.</summary>
	public static bool connected
	{
		get { return offline || state == State.Connected; }
	}

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline)
				return;
			if (value && state != State.Disconnected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			offline = value;
			LeaveRoomLocally();
		}
	}

	/// <summary>The local player: the same object for the whole run (its ID is the actor number in a room, else -1).</summary>
	public static PhotonPlayer player
	{
		get { return local; }
	}

	public static string playerName
	{
		get { return local.name; }
		set
		{
			local.name = value ?? "";
			if (InOnlineRoom)
				Send(new JObject { ["op"] = "props", ["actor"] = local.ID, ["name"] = local.name, ["props"] = new JObject() });
		}
	}

	/// <summary>Everybody in the room, the local player included, by actor number.</summary>
	public static PhotonPlayer[] playerList
	{
		get { return actors.OrderBy(a => a.Key).Select(a => a.Value).ToArray(); }
	}

	public static PhotonPlayer[] otherPlayers
	{
		get { return playerList.Where(p => p != local).ToArray(); }
	}

	/// <summary>Connects to the relay and joins its lobby (OnConnectedToPhoton, OnJoinedLobby, OnReceivedRoomListUpdate).</summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != State.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		if (offline)
		{
			Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
			offlineMode = false;
		}
		string url;
		try
		{
			url = "ws://" + BackendAddress.Value + "/photon";
		}
		catch (InvalidOperationException e)
		{
			Debug.LogError("Photon: " + e.Message);
			EnginePlayer.Post(() => EnginePlayer.Broadcast("OnFailedToConnectToPhoton", null));
			return false;
		}
		var ws = new WebSocketSharp.WebSocket(url);
		ws.Log.Level = WebSocketSharp.LogLevel.Fatal;
		ws.Log.Output = (data, file) => { };
		ws.OnOpen += (s, e) => EnginePlayer.Post(() => Opened(ws));
		ws.OnMessage += (s, e) =>
		{
			var message = Parse(e.Data);
			EnginePlayer.Post(() => Received(ws, message));
		};
		ws.OnClose += (s, e) => EnginePlayer.Post(() => Closed(ws));
		socket = ws;
		state = State.Connecting;
		ws.ConnectAsync();
		return true;
	}

	/// <summary>Leaves the room and the relay; OnDisconnectedFromPhoton follows at the next frame.</summary>
	public static void Disconnect()
	{
		if (offline)
		{
			offlineMode = false;
			EnginePlayer.Post(() => EnginePlayer.Broadcast("OnDisconnectedFromPhoton", null));
			return;
		}
		if (state == State.Disconnected)
		{
			Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed.");
			return;
		}
		var ws = socket;
		socket = null;
		state = State.Disconnected;
		LeaveRoomLocally();
		ws.Close();
		EnginePlayer.Post(() => EnginePlayer.Broadcast("OnDisconnectedFromPhoton", null));
	}

	/// <summary>The rooms the lobby last listed (never null).</summary>
	public static RoomInfo[] GetRoomList()
	{
		return roomList.ToArray();
	}

	public static bool JoinRoom(RoomInfo roomToJoin)
	{
		if (roomToJoin == null)
		{
			Debug.LogError("JoinRoom failed. The room is null.");
			return false;
		}
		return JoinRoom(roomToJoin.name);
	}

	public static bool JoinRoom(string roomName)
	{
		if (!CanEnterRoom("JoinRoom"))
			return false;
		if (offline)
			return EnterOfflineRoom(roomName, false);
		Send(new JObject
		{
			["op"] = "join", ["room"] = roomName, ["name"] = local.name,
			["actorProps"] = PhotonWire.EncodeProperties(local.customProperties), ["groups"] = new JArray(receivingGroups.ToArray()),
		});
		return true;
	}

	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		return CreateRoom(roomName, isVisible, isOpen, maxPlayers, null, null);
	}

	/// <summary>A room of up to maxPlayers (0: any number); the lobby lists the named custom properties.
	/// A null name gets one made up by the relay. OnCreatedRoom and OnJoinedRoom, or OnPhotonCreateRoomFailed.</summary>
	public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!CanEnterRoom("CreateRoom"))
			return false;
		if (offline)
			return EnterOfflineRoom(roomName, true);
		Send(new JObject
		{
			["op"] = "create", ["room"] = roomName, ["visible"] = isVisible, ["open"] = isOpen, ["max"] = maxPlayers,
			["props"] = PhotonWire.EncodeProperties(customRoomProperties), ["lobby"] = new JArray(propsToListInLobby ?? new string[0]),
			["name"] = local.name, ["actorProps"] = PhotonWire.EncodeProperties(local.customProperties), ["groups"] = new JArray(receivingGroups.ToArray()),
		});
		return true;
	}

	/// <summary>Sets the local player's properties; in a room the others get them too.</summary>
	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		local.SetCustomProperties(customProperties);
	}

	/// <summary>Subscribes to (or leaves) an interest group: what views of that group send reaches only subscribers.</summary>
	public static void SetReceivingEnabled(int group, bool enabled)
	{
		if (group <= 0)
		{
			Debug.LogError("Error: PhotonNetwork.SetReceivingEnabled was called with an illegal group number: " + group + ". The group number should be at least 1.");
			return;
		}
		bool changed = enabled ? receivingGroups.Add(group) : receivingGroups.Remove(group);
		if (changed && state == State.Connected)
			Send(new JObject { ["op"] = "groups", ["groups"] = new JArray(receivingGroups.ToArray()) });
	}

	/// <summary>A view ID owned by the local player: actor number * 1000 + n (n from 1 to 999, not in use).</summary>
	public static int AllocateViewID()
	{
		if (local.ID <= 0)
			Debug.LogWarning("AllocateViewID() outside a room gives a scene view ID.");
		int owner = Math.Max(local.ID, 0) * 1000;
		for (int i = 0; i < 999; i++)
		{
			lastViewSubId = lastViewSubId % 999 + 1;
			if (PhotonView.Find(owner + lastViewSubId) == null)
				return owner + lastViewSubId;
		}
		throw new InvalidOperationException("AllocateViewID() failed: all view IDs of player " + local.ID + " are in use.");
	}
	#endregion

	#region For the other Photon stand-ins
	/// <summary>Seconds of real time (serialize rate, how long RPCs wait for their view).</summary>
	internal static double Now
	{
		get { return clock.Elapsed.TotalSeconds; }
	}

	internal static bool isMasterClient
	{
		get { return offline || roomName != null && local.ID == masterId; }
	}

	/// <summary>The player of that actor number in the room, or null.</summary>
	internal static PhotonPlayer Actor(int id)
	{
		PhotonPlayer found;
		return actors.TryGetValue(id, out found) ? found : null;
	}

	static bool InOnlineRoom
	{
		get { return !offline && state == State.Connected && roomName != null; }
	}

	internal static bool CanSerialize
	{
		get { return InOnlineRoom && actors.Count > 1; }
	}

	internal static void SendProperties(PhotonPlayer target, JObject properties)
	{
		if (InOnlineRoom && actors.ContainsKey(target.ID))
			Send(new JObject { ["op"] = "props", ["actor"] = target.ID, ["props"] = properties });
	}

	/// <summary>To All (run here at once as well), to Others, or to one player (run here if it is the local one).</summary>
	internal static void SendRpc(PhotonView view, string method, PhotonTargets? target, PhotonPlayer targetPlayer, object[] args)
	{
		args = args ?? new object[0];
		bool toLocal = target == PhotonTargets.All || target == null && targetPlayer == local;
		if (offline)
		{
			if (toLocal)
				view.ExecuteRpc(method, args, local);
			return;
		}
		if (!connected)
		{
			Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode! (RPC \"" + method + "\")");
			return;
		}
		if (roomName == null)
		{
			Debug.LogWarning("Cannot send RPCs outside a room. RPC \"" + method + "\" dropped.");
			return;
		}
		if (target == null && targetPlayer == null)
		{
			Debug.LogError("Error: sending RPC \"" + method + "\" to player null. Aborted.");
			return;
		}
		if (view.viewID == 0)
		{
			Debug.LogError("Illegal view ID: 0 (RPC \"" + method + "\" on " + view.name + "). Set a viewID in the scene layout or from AllocateViewID().");
			return;
		}
		if (target != null || targetPlayer != local)
		{
			JArray encoded;
			try
			{
				encoded = PhotonWire.EncodeAll(args);
			}
			catch (ArgumentException e)
			{
				Debug.LogError("RPC \"" + method + "\": " + e.Message);
				return;
			}
			Send(new JObject
			{
				["op"] = "rpc", ["view"] = view.viewID, ["method"] = method, ["args"] = encoded, ["group"] = view.group,
				["to"] = target == PhotonTargets.All ? "all" : target == PhotonTargets.Others ? "others" : (JToken)targetPlayer.ID,
			});
		}
		if (toLocal)
			view.ExecuteRpc(method, args, local);
	}

	internal static void SendSerialize(PhotonView view, object[] values)
	{
		Send(new JObject { ["op"] = "ser", ["view"] = view.viewID, ["group"] = view.group, ["data"] = PhotonWire.EncodeAll(values) });
	}

	/// <summary>RPCs that came for this view before it existed (e.g. during a scene load) run at the next frame.</summary>
	internal static void ViewRegistered(int viewID)
	{
		if (pending.Any(p => p.view == viewID))
			EnginePlayer.Post(RunPendingRpcs);
	}
	#endregion

	#region Relay connection
	static JObject Parse(string text)
	{
		using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
			return JObject.Load(reader);
	}

	static void Send(JObject message)
	{
		var ws = socket;
		if (ws == null || ws.ReadyState != WebSocketSharp.WebSocketState.Open)
			return;
		try
		{
			ws.Send(message.ToString(Formatting.None));
		}
		catch (InvalidOperationException e)
		{
			Debug.LogWarning("Photon: send failed: " + e.Message);
		}
	}

	static void Opened(WebSocketSharp.WebSocket ws)
	{
		if (ws != socket)
			return;
		state = State.Connected;
		EnginePlayer.Broadcast("OnConnectedToPhoton", null);
		Send(new JObject { ["op"] = "lobby", ["groups"] = new JArray(receivingGroups.ToArray()) });
	}

	static void Closed(WebSocketSharp.WebSocket ws)
	{
		if (ws != socket)
			return;
		bool failed = state == State.Connecting;
		socket = null;
		state = State.Disconnected;
		LeaveRoomLocally();
		if (failed)
		{
			Debug.LogError("Photon: cannot connect to ws://" + BackendAddress.Value + "/photon");
			EnginePlayer.Broadcast("OnFailedToConnectToPhoton", null);
		}
		else
			EnginePlayer.Broadcast("OnDisconnectedFromPhoton", null);
	}

	static void Received(WebSocketSharp.WebSocket ws, JObject message)
	{
		if (ws != socket)
			return;
		switch ((string)message["op"])
		{
			case "lobby":
				EnginePlayer.Broadcast("OnJoinedLobby", null);
				break;
			case "rooms":
				roomList = message["rooms"].Select(r => new RoomInfo((JObject)r)).ToArray();
				EnginePlayer.Broadcast("OnReceivedRoomListUpdate", null);
				break;
			case "failed":
				Debug.LogWarning("Photon: " + (string)message["msg"]);
				EnginePlayer.Broadcast((string)message["what"] == "create" ? "OnPhotonCreateRoomFailed" : "OnPhotonJoinRoomFailed", null);
				break;
			case "joined":
				Joined(message);
				break;
			case "enter":
				var entered = AddActor((JObject)message["actor"]);
				EnginePlayer.Broadcast("OnPhotonPlayerConnected", entered);
				break;
			case "leave":
				Left((int)message["actor"], (int)message["master"]);
				break;
			case "props":
				var target = Actor((int)message["actor"]);
				if (target == null)
					break;
				if (message["name"] != null)
					target.name = (string)message["name"];
				PhotonWire.MergeProperties(target.customProperties, (JObject)message["props"]);
				break;
			case "rpc":
				pending.Add(new PendingRpc
				{
					view = (int)message["view"], method = (string)message["method"], args = PhotonWire.DecodeAll(message["args"]),
					sender = Actor((int)message["sender"]), received = Now,
				});
				RunPendingRpcs();
				break;
			case "ser":
				var view = PhotonView.Find((int)message["view"]);
				if (view != null)
					view.ReadStream(PhotonWire.DecodeAll(message["data"]), Actor((int)message["sender"]));
				break;
		}
	}

	static void Joined(JObject message)
	{
		actors.Clear();
		pending.Clear();
		roomName = (string)message["room"];
		local.ID = (int)message["actor"];
		masterId = (int)message["master"];
		foreach (JObject actor in message["actors"])
			AddActor(actor);
		if ((bool)message["created"])
			EnginePlayer.Broadcast("OnCreatedRoom", null);
		EnginePlayer.Broadcast("OnJoinedRoom", null);
	}

	static PhotonPlayer AddActor(JObject actor)
	{
		int id = (int)actor["id"];
		if (id == local.ID)
		{
			actors[id] = local;
			return local;
		}
		var added = new PhotonPlayer(false, id, (string)actor["name"]);
		PhotonWire.MergeProperties(added.customProperties, (JObject)actor["props"]);
		actors[id] = added;
		return added;
	}

	static void Left(int id, int master)
	{
		var left = Actor(id);
		actors.Remove(id);
		bool switched = master != masterId;
		masterId = master;
		if (left != null)
			EnginePlayer.Broadcast("OnPhotonPlayerDisconnected", left);
		if (switched && Actor(master) != null)
			EnginePlayer.Broadcast("OnMasterClientSwitched", Actor(master));
	}

	/// <summary>Runs waiting RPCs in arrival order while their views exist; drops the ones kept too long.</summary>
	static void RunPendingRpcs()
	{
		var waiting = new HashSet<int>();
		foreach (var rpc in pending.ToArray())
		{
			var view = waiting.Contains(rpc.view) ? null : PhotonView.Find(rpc.view);
			if (view != null)
			{
				pending.Remove(rpc);
				view.ExecuteRpc(rpc.method, rpc.args, rpc.sender);
			}
			else if (Now - rpc.received > PendingRpcLifetime)
			{
				pending.Remove(rpc);
				Debug.LogWarning("Received RPC \"" + rpc.method + "\" for viewID " + rpc.view + " but this PhotonView does not exist! Dropped.");
			}
			else
				waiting.Add(rpc.view);
		}
	}

	static void LeaveRoomLocally()
	{
		actors.Clear();
		pending.Clear();
		roomName = null;
		masterId = 0;
		local.ID = -1;
		roomList = new RoomInfo[0];
	}

	static bool CanEnterRoom(string operation)
	{
		if (!connected)
		{
			Debug.LogError(operation + " failed. Client is not connected. Connect first or use offline mode.");
			return false;
		}
		if (roomName != null)
		{
			Debug.LogError(operation + " failed. Client is already in room " + roomName + ".");
			return false;
		}
		return true;
	}

	static bool EnterOfflineRoom(string name, bool created)
	{
		roomName = name ?? "offline room";
		local.ID = 1;
		masterId = 1;
		actors[1] = local;
		EnginePlayer.Post(() =>
		{
			if (created)
				EnginePlayer.Broadcast("OnCreatedRoom", null);
			EnginePlayer.Broadcast("OnJoinedRoom", null);
		});
		return true;
	}
	#endregion
}
