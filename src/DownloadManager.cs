/*
 * Fetches package files, level thumbnails and level bundles from a storage bucket into
 * persistentDataPath through Downloaders. Each finished download is announced with a callback and
 * a Messenger event. The bucket prefix is read from UpdateManager on every access. A failed
 * download only skips its callback and event; these methods neither retry nor report the failure.
 */
using UnityEngine;

public class DownloadManager
{
    private string MyStorageBucket { get { return UpdateManager.Instance.GetMyStorageBucket(); } }
    public delegate void DownloadCallback(string name);
	private static DownloadManager instance = null;
	public static DownloadManager Instance
	{
		get 
		{
			if(instance == null)
			{
				instance = new DownloadManager();
			}
			return instance;
		}
	}

    public void DownloadPackage(string filename, DownloadCallback callback)
    {
        string reference = Downloaders.Instance.GetReferenceFromUrl(MyStorageBucket + "hidd/packages/" + filename + ".jpg");
        string localPath = Application.persistentDataPath + "/packages/" + filename + ".jpg";
        // The two package files download in parallel. Each completion runs its own Packages
        // readiness check, so the callback and PackageReady fire only from a completion whose
        // check passes.
        Downloaders.Instance.GetFileAsync(reference, localPath).ContinueWith((bool IsFaulted) =>
        {
            if (!IsFaulted)
            {
                Debug.Log("file downloaded: " + filename + ".jpg");
                if (Packages.Instance.CheckMusicReady(filename) && callback != null)
                {
                    callback(filename);
                    Messenger.DispatchEvent("PackageReady");
                }
            }
        });
        reference = Downloaders.Instance.GetReferenceFromUrl(MyStorageBucket + "hidd/packages/" + filename + "_a");
        // This file is saved without an extension, in the same path form that
        // AudioManager.PlayMusic loads the music bundle from.
        localPath = Application.persistentDataPath + "/packages/" + filename;
        Downloaders.Instance.GetFileAsync(reference, localPath).ContinueWith((bool IsFaulted) =>
        {
            if (!IsFaulted)
            {
                Debug.Log("file downloaded: " + filename);
                if (Packages.Instance.CheckThumbReady(filename) && callback != null)
                {
                    callback(filename);
                    Messenger.DispatchEvent("PackageReady");
                }
            }
        });
    }

    public void DownloadLevel(string filename, DownloadCallback callback)
	{
        string reference = Downloaders.Instance.GetReferenceFromUrl(MyStorageBucket + "hidd/graphs/" + filename + ".jpg");
        string localPath = Application.persistentDataPath + "/levels/" + filename + ".jpg";
        Downloaders.Instance.GetFileAsync(reference, localPath).ContinueWith((bool IsFaulted) =>{
            if(!IsFaulted)
            {
                Debug.Log("file downloaded: " + filename );
                // A null callback also suppresses the ThumbReady event.
                if (callback != null)
                {
                    callback(filename);
                    Messenger.DispatchEvent("ThumbReady");
                }
            }
        });
	}
	public void DownloadGame(string filename, DownloadCallback callback)
	{
        string reference = Downloaders.Instance.GetReferenceFromUrl(MyStorageBucket + "hidd/graphs/" + filename + "a");
        // Saved without an extension into levels, which is the path LoadAssetLevelSync opens for
        // levels whose starting flag is false.
        string localPath = Application.persistentDataPath + "/levels/" + filename;
        // Progress values from the downloader are passed on unchanged as float Downloading events.
        Downloaders downloader = Downloaders.Instance.GetFileAsync(reference, localPath, (float fillAmount) => {
            Messenger.DispatchEvent<float>("Downloading", fillAmount);
        });
        downloader.ContinueWith((bool IsFaulted) =>
        {
            if(!IsFaulted)
            {
                Debug.Log("file downloaded: " + filename );
                if (callback != null)
                {
                    callback(filename);
                    Messenger.DispatchEvent("PlayDownloaded");
                }
            }
        });

    }
}
