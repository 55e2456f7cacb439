using System;

namespace BackendService.Web
{
    /// <summary>
    /// Reads the URL the browser sends the player back with, e.g.
    /// "app://social-log-in/fail?error=denied": Host "social-log-in", ResourceName "fail".
    /// </summary>
    public class UrlParser
    {
        private readonly Uri uri;

        public UrlParser(string url)
        {
            uri = new Uri(url);
        }

        public string Host
        {
            get { return uri.Host; }
        }

        public string ResourceName
        {
            get { return uri.AbsolutePath.Trim('/'); }
        }

        /// <summary>The unescaped value of a query parameter, or null.</summary>
        public string GetParameter(string name)
        {
            foreach (var pair in uri.Query.TrimStart('?').Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (Uri.UnescapeDataString(parts[0]) == name)
                    return parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }
            return null;
        }
    }
}
