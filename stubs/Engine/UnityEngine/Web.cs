// Stand-in for UnityEngine.WWW and WWWForm (Unity is not available here): real HTTP requests, sent
// to BACKEND_ADDRESS with the URL's path and query kept; a coroutine that yields a WWW waits for it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Collects fields and files into a urlencoded body, or a multipart one once a file is added,
	/// which WWW sends as a POST from a background task that sets isDone at the end.
	/// </summary>
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<Tuple<string, byte[], string>> files = new List<Tuple<string, byte[], string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			// mimeType is ignored in this stub, unlike Unity, which sends it as the part's content
			// type.
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat"));
		}

		internal HttpContent Content()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent(fields);
			var content = new MultipartFormDataContent();
			foreach (var field in fields)
				content.Add(new StringContent(field.Value), field.Key);
			foreach (var file in files)
				content.Add(new ByteArrayContent(file.Item2), file.Item1, file.Item3);
			return content;
		}
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;

		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public bool isDone { get { return done; } }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, (HttpContent)null) { }
		public WWW(string url, WWWForm form) : this(url, form.Content()) { }

		WWW(string url, HttpContent content)
		{
			this.url = url;
			Task.Run(async () => {
				try
				{
					var target = BackendAddress.Rewrite(url);
					var response = content == null ? await client.GetAsync(target) : await client.PostAsync(target, content);
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.GetBaseException().Message;
				}
				done = true;
			});
		}

		public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }
		public Texture2D textureNonReadable { get { return texture; } }

		public void Dispose() { }
	}
}
