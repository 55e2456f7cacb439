// Stands in for the Photon cloud server (master server, lobby and game servers), which is not available:
// a small relay at "/photon" for the Photon PUN client stand-in (stubs/Engine/Photon). State is in memory.
// JSON messages, one per WebSocket text frame, each with "op":
//   client -> relay
//     lobby   {groups}                        join the lobby: answered by "lobby", then "rooms"
//     create  {room|null, visible, open, max, props, lobby:[keys], name, actorProps, groups}
//     join    {room, name, actorProps, groups}           answered by "joined" or "failed"
//     props   {actor, name?, props}           set an actor's name/properties; the others get "props"
//     groups  {groups:[n...]}                 the interest groups this client receives
//     rpc     {view, method, args, group, to: "all"|"others"|actor}   relayed as "rpc" {sender, view, method, args}
//     ser     {view, group, data}             relayed as "ser" {sender, view, data} to the others
//   relay -> client
//     lobby; rooms {rooms:[{name, count, max, open, props (the lobby-listed ones)}]} (to every client in the
//     lobby on each change); joined {room, actor, master, created, actors:[{id, name, props}]};
//     failed {what: "create"|"join", msg}; enter {actor:{id, name, props}}; leave {actor, master}; props; rpc; ser.
// "all"/"others" and ser go to the other actors that receive the group (group 0: everybody); an RPC to one
// actor goes to that actor whatever its groups, as Photon sends to target actors. Values are passed on
// as they came (their typed encoding is the client's business, see PhotonWire.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Servers
{
	/// <summary>Registers the Photon relay at "/photon" on the stand-in server.</summary>
	public class PhotonRelayModule : IStandInModule
	{
		public void Register(StandInServer server)
		{
			var relay = server.State.Area<PhotonRelay>();
			server.AddService<PhotonRelaySocket>("/photon", b => b.Relay = relay);
		}
	}

	/// <summary>The lobby and the rooms of one stand-in server.</summary>
	public class PhotonRelay
	{
		internal class Peer
		{
			public PhotonRelaySocket Socket;
			public bool InLobby;
			public Room Room;
			public int Actor;
			public string Name = "";
			public JObject Props = new JObject();
			public HashSet<int> Groups = new HashSet<int>();
		}

		internal class Room
		{
			public string Name;
			public bool Visible, Open;
			public int Max, NextActor = 1, Master;
			public JObject Props;
			public string[] LobbyProps;
			public List<Peer> Actors = new List<Peer>();
		}

		readonly object sync = new object();
		readonly List<Peer> peers = new List<Peer>();
		readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		int roomCounter;

		/// <summary>Room names and their actor names, for tests: server.State.Area&lt;PhotonRelay&gt;().Rooms (a copy).</summary>
		public Dictionary<string, string[]> Rooms
		{
			get
			{
				lock (sync)
					return rooms.Values.ToDictionary(r => r.Name, r => r.Actors.Select(a => a.Name).ToArray());
			}
		}

		internal void Opened(PhotonRelaySocket socket)
		{
			lock (sync)
				peers.Add(new Peer { Socket = socket });
		}

		internal void Closed(PhotonRelaySocket socket)
		{
			lock (sync)
			{
				var peer = peers.FirstOrDefault(p => p.Socket == socket);
				if (peer == null)
					return;
				peers.Remove(peer);
				LeaveRoom(peer);
			}
		}

		internal void Received(PhotonRelaySocket socket, JObject message)
		{
			lock (sync)
			{
				var peer = peers.FirstOrDefault(p => p.Socket == socket);
				if (peer == null)
					return;
				switch ((string)message["op"])
				{
					case "lobby":
						peer.InLobby = true;
						SetGroups(peer, message["groups"]);
						Send(peer, new JObject { ["op"] = "lobby" });
						Send(peer, RoomList());
						break;
					case "create":
						Create(peer, message);
						break;
					case "join":
						Join(peer, message);
						break;
					case "props":
						SetProperties(peer, message);
						break;
					case "groups":
						SetGroups(peer, message["groups"]);
						break;
					case "rpc":
						Rpc(peer, message);
						break;
					case "ser":
						if (peer.Room != null)
							foreach (var other in Receivers(peer, (int?)message["group"] ?? 0))
								Send(other, new JObject { ["op"] = "ser", ["sender"] = peer.Actor, ["view"] = message["view"], ["data"] = message["data"] });
						break;
				}
			}
		}

		void Create(Peer peer, JObject message)
		{
			string name = (string)message["room"];
			if (peer.Room != null || name != null && rooms.ContainsKey(name))
			{
				Send(peer, Failed("create", peer.Room != null ? "already in a room" : "a room named " + name + " exists"));
				return;
			}
			if (name == null)
				do
					name = "Room-" + (++roomCounter);
				while (rooms.ContainsKey(name));
			var room = new Room
			{
				Name = name, Visible = (bool?)message["visible"] ?? true, Open = (bool?)message["open"] ?? true, Max = (int?)message["max"] ?? 0,
				Props = message["props"] as JObject ?? new JObject(),
				LobbyProps = (message["lobby"] as JArray ?? new JArray()).Select(k => (string)k).ToArray(),
			};
			rooms[name] = room;
			Enter(peer, room, message, true);
		}

		void Join(Peer peer, JObject message)
		{
			Room room;
			string name = (string)message["room"];
			string problem = peer.Room != null ? "already in a room"
				: name == null || !rooms.TryGetValue(name, out room) ? "no room named " + name
				: !room.Open ? "room " + name + " is closed"
				: room.Max > 0 && room.Actors.Count >= room.Max ? "room " + name + " is full" : null;
			if (problem != null)
				Send(peer, Failed("join", problem));
			else
				Enter(peer, rooms[name], message, false);
		}

		void Enter(Peer peer, Room room, JObject message, bool created)
		{
			peer.InLobby = false;
			peer.Room = room;
			peer.Actor = room.NextActor++;
			peer.Name = (string)message["name"] ?? "";
			peer.Props = message["actorProps"] as JObject ?? new JObject();
			SetGroups(peer, message["groups"]);
			if (room.Actors.Count == 0)
				room.Master = peer.Actor;
			room.Actors.Add(peer);
			Send(peer, new JObject
			{
				["op"] = "joined", ["room"] = room.Name, ["actor"] = peer.Actor, ["master"] = room.Master, ["created"] = created,
				["actors"] = new JArray(room.Actors.Select(ActorJson)),
			});
			foreach (var other in room.Actors.Where(a => a != peer))
				Send(other, new JObject { ["op"] = "enter", ["actor"] = ActorJson(peer) });
			LobbyChanged();
		}

		void LeaveRoom(Peer peer)
		{
			var room = peer.Room;
			if (room == null)
				return;
			peer.Room = null;
			room.Actors.Remove(peer);
			if (room.Actors.Count == 0)
				rooms.Remove(room.Name);
			else
			{
				if (room.Master == peer.Actor)
					room.Master = room.Actors.Min(a => a.Actor);
				foreach (var other in room.Actors)
					Send(other, new JObject { ["op"] = "leave", ["actor"] = peer.Actor, ["master"] = room.Master });
			}
			LobbyChanged();
		}

		void SetProperties(Peer peer, JObject message)
		{
			if (peer.Room == null)
				return;
			var target = peer.Room.Actors.FirstOrDefault(a => a.Actor == (int)message["actor"]);
			if (target == null)
				return;
			if (message["name"] != null)
				target.Name = (string)message["name"];
			var props = message["props"] as JObject ?? new JObject();
			foreach (var property in props.Properties())
				target.Props[property.Name] = property.Value.DeepClone();
			var update = new JObject { ["op"] = "props", ["actor"] = target.Actor, ["props"] = props };
			if (message["name"] != null)
				update["name"] = target.Name;
			foreach (var other in peer.Room.Actors.Where(a => a != peer))
				Send(other, update);
		}

		void Rpc(Peer peer, JObject message)
		{
			if (peer.Room == null)
				return;
			var to = message["to"];
			IEnumerable<Peer> receivers = to != null && to.Type == JTokenType.Integer
				? peer.Room.Actors.Where(a => a.Actor == (int)to)
				: Receivers(peer, (int?)message["group"] ?? 0);
			var rpc = new JObject { ["op"] = "rpc", ["sender"] = peer.Actor, ["view"] = message["view"], ["method"] = message["method"], ["args"] = message["args"] };
			foreach (var receiver in receivers.ToList())
				Send(receiver, rpc);
		}

		/// <summary>The other actors of the room that receive this interest group.</summary>
		IEnumerable<Peer> Receivers(Peer sender, int group)
		{
			return sender.Room.Actors.Where(a => a != sender && (group == 0 || a.Groups.Contains(group))).ToList();
		}

		static void SetGroups(Peer peer, JToken groups)
		{
			if (groups is JArray)
				peer.Groups = new HashSet<int>(groups.Select(g => (int)g));
		}

		static JObject ActorJson(Peer actor)
		{
			return new JObject { ["id"] = actor.Actor, ["name"] = actor.Name, ["props"] = actor.Props };
		}

		static JObject Failed(string what, string why)
		{
			return new JObject { ["op"] = "failed", ["what"] = what, ["msg"] = why };
		}

		JObject RoomList()
		{
			return new JObject
			{
				["op"] = "rooms",
				["rooms"] = new JArray(rooms.Values.Where(r => r.Visible).Select(r => new JObject
				{
					["name"] = r.Name, ["count"] = r.Actors.Count, ["max"] = r.Max, ["open"] = r.Open,
					["props"] = new JObject(r.Props.Properties().Where(p => r.LobbyProps.Contains(p.Name)).Select(p => new JProperty(p.Name, p.Value))),
				})),
			};
		}

		void LobbyChanged()
		{
			var list = RoomList();
			foreach (var peer in peers.Where(p => p.InLobby))
				Send(peer, list);
		}

		static void Send(Peer peer, JObject message)
		{
			peer.Socket.Deliver(message.ToString(Formatting.None));
		}
	}

	/// <summary>The WebSocketSharp behaviour of one Photon client at "/photon".</summary>
	public class PhotonRelaySocket : WebSocketBehavior
	{
		internal PhotonRelay Relay;

		/// <summary>Sends at once (under the relay's lock), so every client gets messages in the order they were relayed.</summary>
		internal void Deliver(string json)
		{
			if (State != WebSocketState.Open)
				return;
			try
			{
				Send(json);
			}
			catch (InvalidOperationException)
			{
			}
		}

		protected override void OnOpen()
		{
			Relay.Opened(this);
		}

		protected override void OnMessage(MessageEventArgs e)
		{
			JObject message;
			try
			{
				message = Json.Parse(e.Data);
			}
			catch (JsonException)
			{
				Console.Error.WriteLine("Servers: not a Photon message: " + e.Data);
				return;
			}
			Relay.Received(this, message);
		}

		protected override void OnClose(CloseEventArgs e)
		{
			Relay.Closed(this);
		}
	}
}
