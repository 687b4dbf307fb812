// Stands in for UnityEngine.Networking.UnityWebRequest and its file download handler: an HttpClient GET
// streamed on a background task into the download handler, with thread-safe progress and status.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        // Called from the request's background task.
        internal virtual void ReceiveStart() { }
        internal virtual void ReceiveData(byte[] buffer, int count) { }
        internal virtual void ReceiveEnd() { }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream stream;

        public DownloadHandlerFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            this.path = path;
        }

        internal override void ReceiveStart()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        internal override void ReceiveData(byte[] b, int count) { stream?.Write(b, 0, count); }

        internal override void ReceiveEnd() { Close(); }

        void Close()
        {
            FileStream s = Interlocked.Exchange(ref stream, null);
            s?.Dispose();
        }

        public override void Dispose() { Close(); }
    }

    // Returned by SendWebRequest; the scripts poll the request itself.
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// HttpClient's own 100-second default timeout is turned off, so only the timeout property
        /// ends a request; as in Unity, a value of 0 means no limit.
        /// </summary>
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly string url;
        CancellationTokenSource cts;
        Task task;
        volatile bool sent, done, networkError, aborted;
        long received, contentLength = -1, status;

        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public bool isDone { get { return done; } }
        public bool isNetworkError { get { return networkError; } }
        public bool isHttpError { get { return !networkError && Interlocked.Read(ref status) >= 400; } }

        public float downloadProgress
        {
            get
            {
                if (!sent) return -1f;
                if (done) return 1f;
                long len = Interlocked.Read(ref contentLength);
                return len <= 0 ? 0f : Math.Min(1f, (float)Interlocked.Read(ref received) / len);
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            sent = true;
            cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            task = Task.Run(() => Run(cts.Token));
            return new UnityWebRequestAsyncOperation();
        }

        async Task Run(CancellationToken token)
        {
            DownloadHandler handler = downloadHandler;
            bool started = false;
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) throw new ArgumentException("Cannot parse url: " + url);
                using HttpResponseMessage response = await http.SendAsync(new HttpRequestMessage(HttpMethod.Get, uri), HttpCompletionOption.ResponseHeadersRead, token);
                Interlocked.Exchange(ref status, (long)response.StatusCode);
                Interlocked.Exchange(ref contentLength, response.Content.Headers.ContentLength ?? -1);
                using (Stream body = await response.Content.ReadAsStreamAsync(token))
                {
                    started = true;
                    handler?.ReceiveStart();
                    byte[] buffer = new byte[64 * 1024];
                    int n;
                    while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        handler?.ReceiveData(buffer, n);
                        Interlocked.Add(ref received, n);
                    }
                }
                handler?.ReceiveEnd();
            }
            catch (Exception)
            {
                networkError = true;
                if (started || aborted)
                {
                    try { handler?.ReceiveEnd(); } catch (Exception) { }
                }
            }
            finally
            {
                done = true;
            }
        }

        // Dispose stops a download still running, as Unity's does.
        public void Dispose()
        {
            if (sent && !done)
            {
                aborted = true;
                try { cts.Cancel(); task.Wait(5000); } catch (Exception) { }
            }
            downloadHandler?.Dispose();
            cts?.Dispose();
        }
    }
}
