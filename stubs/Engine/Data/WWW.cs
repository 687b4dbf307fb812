// Stands in for Unity's obsolete UnityEngine.WWW: here the whole load happens (blocking) in the constructor.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();

        readonly byte[] data;
        Texture2D tex;

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return data ?? new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                {
                    using HttpResponseMessage response = http.GetAsync(url).GetAwaiter().GetResult();
                    data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                else
                {
                    string path = LocalPath(url);
                    if (File.Exists(path)) data = File.ReadAllBytes(path);
                    else error = "Cannot read file: " + url + " (file not found)";
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        // Accepts a plain path, file:// URL or jar:file:// URL.
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return url ?? "";
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) url = url.Substring(4);
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.LocalPath : url.Substring(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? 7 : 5);
            return url;
        }

        public void Dispose() { }
    }
}
