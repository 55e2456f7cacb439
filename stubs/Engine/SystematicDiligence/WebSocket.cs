// Stands in for the WebSocket client of the game's "SystematicDiligence" library (websocket-sharp-like,
// not shipped with the scripts). Hands on to WebSocketSharp's client; the URL's host:port is replaced by
// BACKEND_ADDRESS (BackendAddress.Rewrite) when connecting. Each ConnectAsync starts a fresh inner socket,
// so the same instance can connect again after a close; events of an earlier inner socket are dropped.
using System;
using Inner = WebSocketSharp.WebSocket;

namespace SystematicDiligence
{
	public class WebSocket : IDisposable
	{
		readonly string url;
		readonly string[] protocols;
		readonly object sync = new object();
		volatile Inner inner;
		volatile bool closedWithoutSocket;	// Close/CloseAsync/Dispose or a bad address before any inner socket existed

		public WebSocket(string url, params string[] protocols)
		{
			this.url = url;
			this.protocols = protocols ?? new string[0];
			Log = new Logger();
		}

		public Logger Log { get; private set; }

		public event EventHandler OnOpen;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<CloseEventArgs> OnClose;
		public event EventHandler<ErrorEventArgs> OnError;

		public WebSocketState ReadyState
		{
			get
			{
				var socket = inner;
				if (socket == null)
					return closedWithoutSocket ? WebSocketState.Closed : WebSocketState.Connecting;
				return (WebSocketState)(int)socket.ReadyState;
			}
		}

		/// <summary>Starts a connect in the background; OnOpen, or OnClose with ReadyState Closed, tells how it ended.</summary>
		public void ConnectAsync()
		{
			Inner socket;
			lock (sync)
			{
				if (inner != null && (inner.ReadyState == WebSocketSharp.WebSocketState.Open || inner.ReadyState == WebSocketSharp.WebSocketState.Connecting))
					return;	// already open or connecting, as websocket-sharp refuses too
				string target;
				try { target = BackendAddress.Rewrite(url); }
				catch (Exception ex)
				{
					Retire();
					closedWithoutSocket = true;
					var onError = OnError;
					if (onError != null) onError(this, new ErrorEventArgs(ex.Message));
					return;
				}
				Retire();
				socket = inner = new Inner(target, protocols);
				bool configured = false;	// websocket-sharp logs its own logger changes: not passed on
				socket.Log.Output = (data, file) =>
				{
					if (!configured) return;
					var output = Log.Output;
					if (output != null) output(new LogData(data), file);
					else Console.WriteLine(data);
				};
				socket.Log.Level = (WebSocketSharp.LogLevel)(int)Log.Level;
				configured = true;
				socket.OnOpen += (s, e) => { if (s == inner && OnOpen != null) OnOpen(this, e); };
				socket.OnMessage += (s, e) => { if (s == inner && OnMessage != null) OnMessage(this, new MessageEventArgs(e.Data)); };
				socket.OnError += (s, e) => { if (s == inner && OnError != null) OnError(this, new ErrorEventArgs(e.Message)); };
				// Codes 1005/1006 never travel in a close frame: their reason is websocket-sharp's own text, not the server's.
				socket.OnClose += (s, e) => { if (s == inner && OnClose != null) OnClose(this, new CloseEventArgs(e.Code == 1005 || e.Code == 1006 ? string.Empty : e.Reason)); };
			}
			socket.ConnectAsync();
		}

		/// <summary>Sends a text frame; completed gets false when the socket is not open or the send failed.</summary>
		public void SendAsync(string data, Action<bool> completed)
		{
			var socket = inner;
			if (socket != null && socket.ReadyState == WebSocketSharp.WebSocketState.Open)
			{
				try { socket.SendAsync(data, completed); return; }
				catch (InvalidOperationException) { }	// closed in between
			}
			if (completed != null) completed(false);
		}

		public bool Ping()
		{
			var socket = inner;
			try { return socket != null && socket.ReadyState == WebSocketSharp.WebSocketState.Open && socket.Ping(); }
			catch (InvalidOperationException) { return false; }
		}

		public void Close() { Close(false); }

		public void CloseAsync() { Close(true); }

		void Close(bool async)
		{
			var socket = inner;
			if (socket == null) { closedWithoutSocket = true; return; }	// never connected: Closed at once
			if (socket.ReadyState == WebSocketSharp.WebSocketState.Closing || socket.ReadyState == WebSocketSharp.WebSocketState.Closed)
				return;
			if (async) socket.CloseAsync(); else socket.Close();
		}

		public void Dispose()
		{
			closedWithoutSocket = true;
			var socket = inner;
			if (socket != null) ((IDisposable)socket).Dispose();	// closes, raising OnClose, like websocket-sharp
		}

		// Drops the previous inner socket: its late events are ignored (they check s == inner).
		void Retire()
		{
			var old = inner;
			inner = null;
			if (old != null && old.ReadyState != WebSocketSharp.WebSocketState.Closed)
				((IDisposable)old).Dispose();
		}
	}
}
