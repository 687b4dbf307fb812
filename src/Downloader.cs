/*
 * Wraps one streaming web request. Download is a coroutine that waits for the request and disposes
 * it. On error it deletes any partial target file and calls the callback with true; otherwise it
 * calls it with false. It then broadcasts "Dispose" so Downloaders drops it. ContinueWith must run
 * before the request finishes, because the callback is invoked directly.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class Downloader {

    public delegate void DownloaderCallback(bool IsFaulted);

    string from;
    string to;

    CustomDownloader.SingleStreamingWebRequest request;
    DownloaderCallback _callback;

    public Downloader(CustomDownloader.SingleStreamingWebRequest request, string from, string to) {
        this.from = from;
        this.to = to;
        this.request = request;
    }

    public Downloader(CustomDownloader.SingleStreamingWebRequest request, string from, string to, System.Action<float> onProgress) {
        this.from = from;
        this.to = to;
        this.request = request;
        // The progress handler goes to the request, which reports progress while the download
        // streams.
        this.request.OnProgress = onProgress;
    }

    public void ContinueWith(DownloaderCallback callback) {
        _callback = callback;
    }

    public IEnumerator Download() {
        yield return request;

        request.Dispose();
        if (request.IsError) {
            Debug.LogError("Download Failed: " + from);
            if (File.Exists(to)) {
                File.Delete(to);
            }
            _callback(true);
        } else {
            _callback(false);
        }

        Messenger.DispatchEvent<Downloader>("Dispose", this);
    }
}
