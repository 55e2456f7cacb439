// Stands in for the game backend's web server (the PHP endpoints and any other page the code requests):
// requests are routed by path to the handlers registered with StandInServer.OnHttp. Form bodies
// (urlencoded or multipart) and the query string are read into Form; file parts into Files; cookies into Cookies.
// Reply format agreed with the game's HttpRequestExecutor: "Success\n" + a JSON object, or an error text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp.Server;

namespace Servers
{
	public class HttpCall
	{
		public StandInServer Server { get; internal set; }
		public string Method { get; internal set; }
		/// <summary>The path without its leading '/', e.g. "Users/CreateNewUser.php".</summary>
		public string Path { get; internal set; }
		/// <summary>Query and form fields (form fields win).</summary>
		public Dictionary<string, string> Form { get; } = new Dictionary<string, string>();
		/// <summary>File parts of a multipart body, by field name.</summary>
		public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
		public byte[] Body { get; internal set; }
		/// <summary>The cookies the browser sent, by name.</summary>
		public Dictionary<string, string> Cookies { get; } = new Dictionary<string, string>();
		public BackendState State { get { return Server.State; } }

		/// <summary>A form field, or null.</summary>
		public string this[string name] { get { string v; return Form.TryGetValue(name, out v) ? v : null; } }
	}

	public class HttpReply
	{
		public int Status = 200;
		public string ContentType = "text/plain; charset=utf-8";
		public string Body = string.Empty;
		/// <summary>A binary body (an image...), sent instead of Body.</summary>
		public byte[] Data;
		/// <summary>More response headers (Location, Set-Cookie...).</summary>
		public Dictionary<string, string> Headers = new Dictionary<string, string>();

		/// <summary>"Success\n" followed by the JSON of data (an empty object when null).</summary>
		public static HttpReply Success(object data = null)
		{
			var json = data == null ? new JObject() : data as JToken ?? JToken.FromObject(data);
			return new HttpReply { Body = "Success\n" + json.ToString(Formatting.None) };
		}

		/// <summary>An error text (the request failed).</summary>
		public static HttpReply Fail(string error) { return new HttpReply { Body = error }; }

		public static HttpReply Page(string html) { return new HttpReply { ContentType = "text/html; charset=utf-8", Body = html }; }
	}

	static class HttpRequests
	{
		internal static void Serve(StandInServer server, HttpRequestEventArgs e)
		{
			var request = e.Request;
			var call = new HttpCall { Server = server, Method = request.HttpMethod, Path = request.Url.AbsolutePath.TrimStart('/') };
			HttpReply reply;
			try
			{
				using (var body = new MemoryStream())
				{
					if (request.HasEntityBody) request.InputStream.CopyTo(body);
					call.Body = body.ToArray();
				}
				ParseUrlEncoded(request.Url.Query.TrimStart('?'), call.Form);
				foreach (WebSocketSharp.Net.Cookie cookie in request.Cookies) call.Cookies[cookie.Name] = cookie.Value;
				string type = request.ContentType ?? string.Empty;
				if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
					ParseUrlEncoded(Encoding.UTF8.GetString(call.Body), call.Form);
				else if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
					ParseMultipart(call.Body, type, call);
				var handler = server.FindHttp(call.Path);
				if (handler == null)
					reply = new HttpReply { Status = 404, Body = "Not found: /" + call.Path };
				else
					lock (server.Sync) reply = handler(call);
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("Servers: /" + call.Path + " failed: " + ex);
				reply = new HttpReply { Status = 500, Body = "Server error: " + ex.Message };
			}
			var bytes = reply.Data ?? Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
			var response = e.Response;
			foreach (var header in reply.Headers) response.AppendHeader(header.Key, header.Value);
			response.StatusCode = reply.Status;
			response.ContentType = reply.ContentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		static void ParseUrlEncoded(string text, Dictionary<string, string> into)
		{
			foreach (var pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				into[Unescape(name)] = Unescape(value);
			}
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		// Text parts go to Form, parts with a filename to Files.
		static void ParseMultipart(byte[] body, string contentType, HttpCall call)
		{
			int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (at < 0) return;
			string boundary = "--" + contentType.Substring(at + 9).Split(';')[0].Trim().Trim('"');
			var latin = Encoding.GetEncoding(28591);	// byte-for-byte, so offsets match the body
			string text = latin.GetString(body);
			foreach (var part in text.Split(new[] { boundary }, StringSplitOptions.None))
			{
				int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (headEnd < 0) continue;
				string head = part.Substring(0, headEnd);
				string content = part.Substring(headEnd + 4);
				if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
				string name = HeaderParam(head, "name"), file = HeaderParam(head, "filename");
				if (name == null) continue;
				if (file != null) call.Files[name] = latin.GetBytes(content);
				else call.Form[name] = Encoding.UTF8.GetString(latin.GetBytes(content));
			}
		}

		// name="x" or name=x in a Content-Disposition header.
		static string HeaderParam(string head, string param)
		{
			var match = System.Text.RegularExpressions.Regex.Match(head, "[; ]" + param + "=(\"([^\"]*)\"|[^;\r\n]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			return !match.Success ? null : match.Groups[2].Success ? match.Groups[2].Value : match.Groups[1].Value.Trim();
		}
	}
}
