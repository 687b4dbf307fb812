// Stands in for UnityEngine.Networking.UnityWebRequest and its download handlers: an HttpClient GET
// streamed on a background task into the download handler, with thread-safe progress and status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public bool isDone { get; internal set; }
        public virtual byte[] data { get { return null; } }
        public virtual string text { get { byte[] d = data; return d == null ? null : Encoding.UTF8.GetString(d); } }

        // Called from the request's background task.
        internal virtual void ReceiveStart(long contentLength) { }
        internal virtual void ReceiveData(byte[] buffer, int count) { }
        internal virtual void ReceiveEnd(bool aborted) { isDone = true; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();

        public override byte[] data { get { lock (buffer) return buffer.ToArray(); } }
        internal override void ReceiveData(byte[] b, int count) { lock (buffer) buffer.Write(b, 0, count); }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        FileStream stream;

        public bool removeFileOnAbort { get; set; }

        public DownloadHandlerFile(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentNullException(nameof(path));
            this.path = path;
        }

        internal override void ReceiveStart(long contentLength)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        internal override void ReceiveData(byte[] b, int count) { stream?.Write(b, 0, count); }

        internal override void ReceiveEnd(bool aborted)
        {
            Close();
            if (aborted && removeFileOnAbort && File.Exists(path)) File.Delete(path);
            base.ReceiveEnd(aborted);
        }

        void Close()
        {
            FileStream s = Interlocked.Exchange(ref stream, null);
            s?.Dispose();
        }

        public override void Dispose() { Close(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone { get { return webRequest.isDone; } }
        public override float progress { get { return webRequest.isDone ? 1f : Math.Max(0f, webRequest.downloadProgress); } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        CancellationTokenSource cts;
        Task task;
        volatile bool sent, done, networkError, aborted;
        volatile string errorText;
        long received, contentLength = -1, status;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler) : this(url, method) { this.downloadHandler = downloadHandler; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer()); }

        public void SetRequestHeader(string name, string value)
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            headers[name] = value;
        }

        public bool isDone { get { return done; } }
        public bool isNetworkError { get { return networkError; } }
        public bool isHttpError { get { return !networkError && responseCode >= 400; } }
        public string error { get { return errorText; } }
        public long responseCode { get { return Interlocked.Read(ref status); } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref received); } }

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
            var op = new UnityWebRequestAsyncOperation(this);
            task = Task.Run(() => Run(cts.Token));
            return op;
        }

        async Task Run(CancellationToken token)
        {
            DownloadHandler handler = downloadHandler;
            bool started = false;
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) throw new ArgumentException("Cannot parse url: " + url);
                Stream body;
                HttpResponseMessage response = null;
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) throw new HttpRequestException("Cannot connect to destination host");
                    body = File.OpenRead(uri.LocalPath);
                    Interlocked.Exchange(ref status, 200);
                    Interlocked.Exchange(ref contentLength, body.Length);
                }
                else
                {
                    var request = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), uri);
                    foreach (var h in headers) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token);
                    Interlocked.Exchange(ref status, (long)response.StatusCode);
                    Interlocked.Exchange(ref contentLength, response.Content.Headers.ContentLength ?? -1);
                    body = await response.Content.ReadAsStreamAsync(token);
                }
                using (response)
                using (body)
                {
                    started = true;
                    handler?.ReceiveStart(Interlocked.Read(ref contentLength));
                    byte[] buffer = new byte[64 * 1024];
                    int n;
                    while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        handler?.ReceiveData(buffer, n);
                        Interlocked.Add(ref received, n);
                    }
                    if (response != null && !response.IsSuccessStatusCode)
                        errorText = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                handler?.ReceiveEnd(false);
            }
            catch (Exception e)
            {
                networkError = true;
                if (aborted) errorText = "Request aborted";
                else if (e is OperationCanceledException) errorText = "Request timeout";
                else if (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.HostNotFound) errorText = "Cannot resolve destination host";
                else if (e is HttpRequestException) errorText = "Cannot connect to destination host";
                else errorText = e.Message;
                if (started || aborted)
                {
                    try { handler?.ReceiveEnd(aborted); } catch (Exception) { }
                }
            }
            finally
            {
                done = true;
            }
        }

        public void Abort()
        {
            if (!sent || done) return;
            aborted = true;
            try { cts.Cancel(); task.Wait(5000); } catch (Exception) { }
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            cts?.Dispose();
        }
    }
}
