// Stands in for the game backend's socket handling: one order socket per client at "/", carrying JSON
// orders {svc, cmd, id, d}. A reply echoes svc, cmd and id with the handler's result as d; a push is an
// order with a fresh id.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Servers
{
	/// <summary>One order as a handler sees it.</summary>
	public class OrderCall
	{
		public StandInServer Server { get; internal set; }
		public Session Session { get; internal set; }
		public string Service { get; internal set; }
		public string Command { get; internal set; }
		public string Id { get; internal set; }
		/// <summary>The order's "d" (a JValue null when absent).</summary>
		public JToken Data { get; internal set; }
		public BackendState State { get { return Server.State; } }
		/// <summary>The logged-in user of this socket (null before s/au).</summary>
		public UserRecord User { get { return Session.User; } }
	}

	/// <summary>An open order socket: who is logged in on it and what it subscribed to.</summary>
	public class Session
	{
		internal OrderSocket Socket;
		public string Id { get { return Socket.ID; } }
		public UserRecord User { get; set; }
		/// <summary>User names whose status changes are pushed here (usr/sbSt), compared without case.</summary>
		public HashSet<string> StatusSubscriptions { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>Per-socket data of other areas, by any key they choose.</summary>
		public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();

		public void Push(string svc, string cmd, object data)
		{
			Send(OrderJson(svc, cmd, RandomId(), data));
		}

		public void Send(string json)
		{
			if (Socket.State == WebSocketState.Open)
				Socket.SendText(json);
		}

		/// <summary>Closes the socket; a non-empty reason reaches the client as its close reason (the game parses it as an order).</summary>
		public void Close(string reason = null)
		{
			if (Socket.State == WebSocketState.Open)
				Socket.Context.WebSocket.CloseAsync(CloseStatusCode.Normal, reason ?? string.Empty);
		}

		public static string OrderJson(string svc, string cmd, string id, object data)
		{
			var token = data as JToken ?? (data == null ? JValue.CreateNull() : JToken.FromObject(data));
			return new JObject { ["svc"] = svc, ["cmd"] = cmd, ["id"] = id, ["d"] = token }.ToString(Formatting.None);
		}

		static readonly Random random = new Random();
		public static string RandomId()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			var id = new char[8];
			lock (random)
				for (int i = 0; i < id.Length; i++) id[i] = chars[random.Next(chars.Length)];
			return new string(id);
		}
	}

	public static class Json
	{
		/// <summary>Parses a JSON object, keeping date-like strings as strings.</summary>
		public static JObject Parse(string text)
		{
			using (var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None })
				return JObject.Load(reader);
		}
	}

	/// <summary>The WebSocketSharp behaviour behind a Session at "/".</summary>
	class OrderSocket : WebSocketBehavior
	{
		internal StandInServer Server;
		Session session;

		internal void SendText(string json) { SendAsync(json, null); }

		protected override void OnOpen()
		{
			session = new Session { Socket = this };
			Server.Opened(session);
		}

		protected override void OnMessage(MessageEventArgs e)
		{
			JObject order;
			try { order = Json.Parse(e.Data); }
			catch (JsonException) { Console.Error.WriteLine("Servers: not an order: " + e.Data); return; }
			var call = new OrderCall
			{
				Server = Server, Session = session,
				Service = (string)order["svc"], Command = (string)order["cmd"], Id = (string)order["id"],
				Data = order["d"] ?? JValue.CreateNull(),
			};
			object result;
			lock (Server.Sync)
			{
				try { result = Server.Dispatch(call); }
				catch (Exception ex)
				{
					Console.Error.WriteLine("Servers: " + call.Service + "/" + call.Command + " failed: " + ex.Message);
					result = Codes.InvalidData;
				}
			}
			session.Send(Session.OrderJson(call.Service, call.Command, call.Id, result));
		}

		protected override void OnClose(CloseEventArgs e)
		{
			if (session != null) Server.Closed(session);
		}
	}
}
