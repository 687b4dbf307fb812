// Stands in for Unity's obsolete UnityEngine.WWW: here the whole load happens (blocking) in the constructor.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient();

        readonly byte[] data;
        Texture2D tex;

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        /// <summary>
        /// This property is private in this stub, whereas Unity's WWW exposes bytes publicly.
        /// </summary>
        byte[] bytes { get { return data ?? new byte[0]; } }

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
                // In this stub the texture is built once and cached, whereas Unity allocates a new
                // Texture2D on each read of texture.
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

        // Accepts a plain path or a file:// URL.
        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return url ?? "";
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.LocalPath : url.Substring(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? 7 : 5);
            return url;
        }

        public void Dispose() { }
    }
}
