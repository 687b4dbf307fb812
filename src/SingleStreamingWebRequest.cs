/*
 * One HTTP GET streamed into a local file through UnityWebRequest. It is yielded in a coroutine:
 * keepWaiting holds the coroutine until the request is done and reports the progress on the way.
 * The error state is kept, so IsError still answers after Dispose.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace CustomDownloader
{
    public class SingleStreamingWebRequest : CustomYieldInstruction, IDisposable
    {
        public Action<float> OnProgress;

        UnityWebRequest request;
        bool isError;

        // timeout is in seconds; 0 waits as long as the download takes.
        public SingleStreamingWebRequest(string url, string localPath, int timeout)
        {
            request = UnityWebRequest.Get(url);
            request.downloadHandler = new DownloadHandlerFile(localPath);
            request.timeout = timeout;
            request.SendWebRequest();
        }

        public override bool keepWaiting
        {
            get
            {
                if (request == null)
                    return false;

                bool done = request.isDone;
                if (OnProgress != null)
                    OnProgress(request.downloadProgress);

                return !done;
            }
        }

        public bool IsError
        {
            get { return isError; }
        }

        public void Dispose()
        {
            if (request != null)
            {
                isError = request.isNetworkError || request.isHttpError;
                request.Dispose();
                request = null;
            }
        }
    }
}
