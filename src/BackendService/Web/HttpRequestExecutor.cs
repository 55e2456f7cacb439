using System.Collections;
using System.Collections.Generic;
using SimpleJsonLibrary;
using UnityEngine;

namespace BackendService.Web
{
    /// <summary>
    /// One request to a PHP endpoint of the backend: a form POST (a GET when there is nothing to
    /// send). A reply that starts with ServerHelper.SuccessHeader is a success, and the JSON object
    /// after the header is the Response; any other reply, or a network error, is the Error.
    /// </summary>
    public class HttpRequestExecutor
    {
        private readonly string url;
        private readonly Dictionary<string, string> fields;
        private readonly Dictionary<string, byte[]> binaries = new Dictionary<string, byte[]>();

        public HttpRequestExecutor(string url) : this(url, null)
        {
        }

        public HttpRequestExecutor(string url, Dictionary<string, string> fields)
        {
            this.url = url;
            this.fields = fields;
        }

        public bool IsFailed { get; private set; }
        public string Error { get; private set; }
        public JsonObject Response { get; private set; }

        public void AttachBinary(string field, byte[] data)
        {
            binaries[field] = data;
        }

        public IEnumerator Execute()
        {
            WWW request;
            if (fields == null && binaries.Count == 0)
                request = new WWW(url);
            else
            {
                var form = new WWWForm();
                if (fields != null)
                    foreach (var field in fields)
                        if (field.Value != null)
                            form.AddField(field.Key, field.Value);
                foreach (var binary in binaries)
                    form.AddBinaryData(binary.Key, binary.Value);
                request = new WWW(url, form);
            }
            using (request)
            {
                yield return request;
                if (request.error != null)
                    Fail(request.error);
                else if (!request.text.StartsWith(ServerHelper.SuccessHeader))
                    Fail(request.text);
                else
                {
                    string json = request.text.Substring(ServerHelper.SuccessHeader.Length);
                    Response = (string.IsNullOrEmpty(json.Trim()) ? null : SimpleJson.DeserializeObject(json) as JsonObject) ?? new JsonObject();
                }
            }
        }

        private void Fail(string error)
        {
            IsFailed = true;
            Error = error;
        }
    }
}
