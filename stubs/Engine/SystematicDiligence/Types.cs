// Stands in for the small types of the game's "SystematicDiligence" WebSocket library (websocket-sharp-like):
// ready states, log levels and log records, the logger settings and the event arguments. They carry what
// WebSocketSharp reports, as the game reads it.
namespace SystematicDiligence
{
	public enum WebSocketState { Connecting, Open, Closing, Closed }	// same values as WebSocketSharp's

	public enum LogLevel
	{
		Trace, Debug, Info, Warn,
		Error, Fatal
	}

	public class LogData
	{
		readonly WebSocketSharp.LogData data;
		internal LogData(WebSocketSharp.LogData data) { this.data = data; }
		public LogLevel Level { get { return (LogLevel)(int)data.Level; } }
		public override string ToString() { return data.ToString(); }
	}

	/// <summary>Log settings; applied to the inner socket when it connects.</summary>
	public class Logger
	{
		public LogLevel Level { get; set; } = LogLevel.Error;
		public System.Action<LogData, string> Output { get; set; }
	}

	public class MessageEventArgs : System.EventArgs
	{
		internal MessageEventArgs(string data) { Data = data; }
		public string Data { get; private set; }
	}

	public class CloseEventArgs : System.EventArgs
	{
		internal CloseEventArgs(string reason) { Reason = reason; }
		public string Reason { get; private set; }
	}

	public class ErrorEventArgs : System.EventArgs
	{
		internal ErrorEventArgs(string message) { Message = message; }
		public string Message { get; private set; }
	}
}
