// Stands in for the game's backend servers (the Node WebSocket order server and the PHP web endpoints),
// which are not available. One WebSocketSharp HttpServer on 127.0.0.1 serves the order socket at "/",
// any further WebSocket service (e.g. a Photon relay at "/photon") and the HTTP endpoints by path.
// Areas plug in as IStandInModule classes in this assembly; they are found and registered on construction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WebSocketSharp.Server;

namespace Servers
{
	/// <summary>One area of the stand-in backend (users, notifications, rewards, social, mail, Photon relay...).</summary>
	public interface IStandInModule
	{
		void Register(StandInServer server);
	}

	public delegate object OrderHandler(OrderCall call);
	public delegate HttpReply HttpHandler(HttpCall call);

	public class StandInServer
	{
		readonly Dictionary<string, OrderHandler> orders = new Dictionary<string, OrderHandler>();
		readonly HashSet<string> anonymousOrders = new HashSet<string>();
		readonly Dictionary<string, HttpHandler> http = new Dictionary<string, HttpHandler>(StringComparer.OrdinalIgnoreCase);
		readonly List<Action<HttpServer>> services = new List<Action<HttpServer>>();
		internal readonly List<Session> sessions = new List<Session>();
		HttpServer server;

		/// <summary>Everything the servers remember. Lock it (or use Sync) when reading it from outside a handler.</summary>
		public BackendState State { get; private set; }
		/// <summary>The one lock under which every order, HTTP request and session event is handled.</summary>
		public object Sync { get { return State; } }
		/// <summary>"127.0.0.1:port" once started: the value for BACKEND_ADDRESS.</summary>
		public string Address { get; private set; }
		public int Port { get; private set; }

		/// <summary>Raised (under Sync) when an order socket closes; the session still lists its user.</summary>
		public event Action<Session> SessionClosed;

		/// <param name="state">null: a new state, seeded from the JSON file named by BACKEND_SEED when set.</param>
		public StandInServer(BackendState state = null)
		{
			State = state ?? BackendState.FromEnvironment();
			AddService<OrderSocket>("/", s => s.Server = this);
			var modules = typeof(StandInServer).Assembly.GetTypes()
				.Where(t => typeof(IStandInModule).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
				.OrderBy(t => t.FullName, StringComparer.Ordinal);
			foreach (var type in modules)
				((IStandInModule)Activator.CreateInstance(type)).Register(this);
		}

		/// <summary>Handles the order "svc/cmd" (e.g. "usr/gtUInf"); its return value is sent back as "d".
		/// Unless anonymous, the socket must have logged in first (else the reply is "Aut!").</summary>
		public void OnOrder(string svcCmd, OrderHandler handler, bool anonymous = false)
		{
			orders[svcCmd] = handler;
			if (anonymous) anonymousOrders.Add(svcCmd); else anonymousOrders.Remove(svcCmd);
		}

		/// <summary>Handles HTTP requests (any method) to a path such as "Users/CreateNewUser.php" (leading '/' optional).</summary>
		public void OnHttp(string path, HttpHandler handler)
		{
			http[path.TrimStart('/')] = handler;
		}

		/// <summary>Adds another WebSocket service on its own path. Call it before Start (modules do so in Register).</summary>
		public void AddService<T>(string path, Action<T> initializer = null) where T : WebSocketBehavior, new()
		{
			services.Add(s => s.AddWebSocketService<T>(path, initializer ?? (_ => { })));
			if (server != null) services[services.Count - 1](server);
		}

		/// <summary>Starts listening on 127.0.0.1:port (0: a free port) and returns Address.</summary>
		public string Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			server = new HttpServer(IPAddress.Loopback, port);
			server.Log.Level = WebSocketSharp.LogLevel.Fatal;
			server.Log.Output = (data, file) => Console.Error.WriteLine("Servers: " + data);
			foreach (var add in services) add(server);
			server.OnGet += (s, e) => HttpRequests.Serve(this, e);
			server.OnPost += (s, e) => HttpRequests.Serve(this, e);
			server.Start();
			Port = port;
			Address = "127.0.0.1:" + port;
			return Address;
		}

		public void Stop()
		{
			if (server == null) return;
			server.Stop();
			server = null;
		}

		/// <summary>The order sockets open now (a copy).</summary>
		public List<Session> Sessions { get { lock (Sync) return sessions.ToList(); } }

		/// <summary>Sends an unsolicited order (new id) to every open order socket that matches.</summary>
		public void Push(Func<Session, bool> to, string svc, string cmd, object data)
		{
			lock (Sync)
				foreach (var session in sessions.Where(to).ToList())
					session.Push(svc, cmd, data);
		}

		internal void Opened(Session session)
		{
			lock (Sync) sessions.Add(session);
		}

		internal void Closed(Session session)
		{
			lock (Sync)
			{
				if (!sessions.Remove(session)) return;
				SessionClosed?.Invoke(session);
			}
		}

		internal object Dispatch(OrderCall call)
		{
			OrderHandler handler;
			if (!orders.TryGetValue(call.Service + "/" + call.Command, out handler))
				return Codes.InvalidOrder;
			if (call.Session.User == null && !anonymousOrders.Contains(call.Service + "/" + call.Command))
				return Codes.InvalidAuth;
			return handler(call);
		}

		internal HttpHandler FindHttp(string path)
		{
			HttpHandler handler;
			return http.TryGetValue(path.TrimStart('/'), out handler) ? handler : null;
		}
	}

	/// <summary>The reply codes of the game's backend (ServerHelper.cs).</summary>
	public static class Codes
	{
		public const string OK = "OK", NotFound = "NF", InvalidData = "Dat!", InvalidAuth = "Aut!", InvalidOrder = "Ord!",
			AccountLocked = "Lk!", AlreadyLoggedIn = "Con!", KickedByOtherSocket = "Kic!";
	}
}
