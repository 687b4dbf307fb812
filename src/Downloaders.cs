/*
 * Owns pending downloads and runs their coroutines. GetFileAsync builds a Downloader, appends it
 * and returns this, so the call pattern is GetFileAsync(...).ContinueWith(cb). ContinueWith
 * attaches the callback to the newest downloader and starts it. Finished downloaders send
 * "Dispose", and Dispose removes them from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Downloaders :MonoBehaviour
{
    List<Downloader> downloaders = new List<Downloader>();

    static Downloaders instance = null;

    // The storage host that GetReferenceFromUrl writes into every URL.
    public string host = "https://firebasestorage.googleapis.com";

    public static Downloaders Instance
    {
        get
        {
            return instance;
        } 
    }
    

    void Awake()
    {
        instance = this;

        Messenger.AddListener<Downloader>("Dispose", Dispose);
    }

    public string GetReferenceFromUrl(string fullUrl)
    {
        int from = fullUrl.IndexOf("gs://") + 5;
        int to = fullUrl.IndexOf(".appspot.com");
        string bucket = fullUrl.Substring(from, to - from);
        // Adds 13 to skip ".appspot.com" (12 characters) and the slash after it.
        string resource = fullUrl.Substring(to + 13);
        resource = resource.Replace("/", "%2F").Replace(" ", "%20");
        resource = host + "/v0/b/" + bucket + ".appspot.com/o/" + resource + "?alt=media";
        return resource;
    }


    public Downloaders GetFileAsync(string from, string to)
    {

        CustomDownloader.SingleStreamingWebRequest request = new CustomDownloader.SingleStreamingWebRequest(from, to, 0);

        downloaders.Add(new Downloader(request,from,to));
        return this;
    }

    public Downloaders GetFileAsync(string from, string to, Action<float> onProgress) {

        CustomDownloader.SingleStreamingWebRequest request = new CustomDownloader.SingleStreamingWebRequest(from, to, 0);

        downloaders.Add(new Downloader(request, from, to, onProgress));
        return this;
    }


    public void ContinueWith(Downloader.DownloaderCallback callback)
    {
        // Always acts on the last added downloader, so it must follow its GetFileAsync call; with
        // an empty list the index -1 throws.
        downloaders[downloaders.Count - 1].ContinueWith(callback);
        StartCoroutine(downloaders[downloaders.Count - 1].Download());
    }

    public void Dispose(Downloader downloader)
    {
        foreach (Downloader d in downloaders)
        {
            if (d == downloader)
            {
                // Returns right after Remove so the foreach does not continue over the changed
                // list.
                downloaders.Remove(d);
                return;
            }
        }
    }
}
