// Stands in for Firebase Storage: serves GET /v0/b/BUCKET/o/PATH?alt=media from a local folder.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public class FirebaseStorageServer : IDisposable
{
    readonly string root;
    readonly HttpListener listener = new HttpListener();

    public FirebaseStorageServer(string folder, int port)
    {
        root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        Task.Run(AcceptLoop);
    }

    async Task AcceptLoop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { if (listener.IsListening) continue; return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    // Maps the raw request path to a file under the folder, or null.
    string Resolve(string rawUrl)
    {
        string path = rawUrl;
        int q = path.IndexOf('?');
        // The query is dropped, so a request without alt=media still gets the file's bytes.
        // Firebase Storage would answer such a request with the object's JSON metadata.
        if (q >= 0) path = path.Substring(0, q);
        const string prefix = "/v0/b/";
        if (!path.StartsWith(prefix, StringComparison.Ordinal)) return null;
        // The bucket name is never compared, so every bucket reads from this one folder.
        int o = path.IndexOf("/o/", prefix.Length, StringComparison.Ordinal);
        if (o < 0) return null;
        string name = Uri.UnescapeDataString(path.Substring(o + 3));
        if (name.Length == 0) return null;
        string full = Path.GetFullPath(Path.Combine(root, name));
        return full.StartsWith(root, StringComparison.Ordinal) && File.Exists(full) ? full : null;
    }

    async Task Handle(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string file = context.Request.HttpMethod == "GET" ? Resolve(context.Request.RawUrl) : null;
            if (file == null)
            {
                response.StatusCode = 404;
                response.ContentType = "application/json; charset=UTF-8";
                byte[] msg = System.Text.Encoding.UTF8.GetBytes("{\"error\":{\"code\":404,\"message\":\"Not Found.\"}}");
                response.ContentLength64 = msg.Length;
                await response.OutputStream.WriteAsync(msg, 0, msg.Length);
                return;
            }
            using FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            response.StatusCode = 200;
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = stream.Length;
            await stream.CopyToAsync(response.OutputStream);
        }
        catch (Exception)
        {
            // The client went away or the file vanished; nothing more to send.
        }
        finally
        {
            try { response.Close(); } catch (Exception) { }
        }
    }

    public void Stop()
    {
        if (listener.IsListening) listener.Stop();
    }

    public void Dispose()
    {
        Stop();
        listener.Close();
    }
}
