/*
 * What every test starts from: a fresh stand-in scene and data folder and the game's singletons
 * forgotten. The placeholder prefabs come from the player's Prefabs, which Player.MakeScene builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string persistent = Path.Combine(Path.GetTempPath(), "hog-" + Guid.NewGuid().ToString("N"));
    protected static readonly string repo = FindRepo();
    FirebaseStorageServer server;

    protected GameTest()
    {
        StandIn.Reset();
        foreach (string singleton in new[] { "GameManager", "Levels", "Packages", "App", "DownloadManager", "DialogManager", "Native" })
            Type.GetType(singleton + ", Assembly-CSharp").GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((System.Collections.IDictionary)typeof(Messenger).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        PluginManager.netAvailable = true;
        AndroidJavaObject.answers.Clear();
        Application.persistentDataPath = persistent;
        Application.streamingAssetsPath = Path.Combine(repo, "StreamingAssets");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        foreach (string folder in new[] { "data", "levels", "packages", "tmp" })
            Directory.CreateDirectory(Path.Combine(persistent, folder));
        Screen.width = 2001;
        Screen.height = 1125;
    }

    public void Dispose()
    {
        StandIn.Reset();
        if (server != null)
            server.Stop();
        try
        {
            Directory.Delete(persistent, true);
        }
        catch (IOException)
        {
            // a download that was still running wrote into it
        }
    }

    static string FindRepo()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "StreamingAssets")))
            dir = Path.GetDirectoryName(dir);
        return dir;
    }

    // The storage stand-in serving a folder (the shipped content folder when none is given).
    protected string Serve(string folder = null)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new FirebaseStorageServer(folder ?? Path.Combine(repo, "stubs", "storage"), port);
        server.Start();
        return "http://127.0.0.1:" + port;
    }

    // The scene's roots as the player makes them; storage nowhere unless a test serves it.
    protected void MakeScene(string storage = "http://127.0.0.1:9")
    {
        Player.MakeScene(storage);
    }

    // The scene, then the frames that bring up the loading screen and the audio object.
    protected void Boot(string storage = "http://127.0.0.1:9")
    {
        MakeScene(storage);
        Frames(2);
    }

    // Ships data/FILE with an edit, as if an earlier session had saved it.
    protected void Ship<T>(string file, Action<T> edit)
    {
        T data = JsonUtility.FromJson<T>(File.ReadAllText(Path.Combine(repo, "StreamingAssets", "data", file)));
        edit(data);
        File.WriteAllText(Path.Combine(persistent, "data", file), JsonUtility.ToJson(data));
    }

    // A blank file under persistentDataPath: a downloaded cover, thumbnail or bundle.
    protected string Blank(string path)
    {
        path = Path.Combine(persistent, path);
        File.WriteAllBytes(path, new byte[] { 1 });
        return path;
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            StandIn.RunFrame();
    }

    // Runs frames until the condition holds, failing after the given stand-in seconds.
    protected static void RunUntil(Func<bool> condition, float seconds = 10f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            StandIn.RunFrame();
            System.Threading.Thread.Sleep(1);
        }
    }

    protected static int Logged(string text)
    {
        lock (Debug.messages)
            return Debug.messages.Count(m => m.Contains(text));
    }

    protected static T Find<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find(path);
        return go ? go.GetComponent<T>() : null;
    }

    protected static List<string> Events
    {
        get { return GameManager.Instance.events; }
    }
}
