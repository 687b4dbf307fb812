/*
 * What the Unity player and the game's scene would do: set the stand-in's paths and screen, put the
 * placeholder prefabs (Prefabs.cs) in the stand-in's asset table, make the scene's roots ("Canvas"
 * with GameCanvasScript, "Global" with the managers that live there), then run frames in real time
 * for the seconds given. The log goes to the console; nothing is drawn, so the last line names the
 * screens open under Canvas.
 *
 * dotnet run --project player -- [seconds] [storage address]
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20f;
        string storage = args.Length > 1 ? args[1] : "http://127.0.0.1:8089";

        Application.dataPath = Path.GetFullPath("run");
        Application.persistentDataPath = Path.GetFullPath("run/persistent");
        Application.streamingAssetsPath = Path.GetFullPath("StreamingAssets");
        Directory.CreateDirectory(Application.persistentDataPath);
        Screen.width = 2001;
        Screen.height = 1125;

        MakeScene(storage);

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Thread.Sleep(16);
            double now = clock.Elapsed.TotalSeconds;
            StandIn.RunFrame((float)(now - last));
            last = now;
        }
        Console.WriteLine("Player stopped after " + seconds + " s; data in " + Application.persistentDataPath);
        Console.WriteLine("Open screens: " + string.Join(", ", GameObject.Find("/Canvas").transform.Cast<Transform>().Select(t => t.name)));
    }

    // The scene's roots, as the game's scene holds them.
    public static void MakeScene(string storage)
    {
        Prefabs.Build();

        GameObject global = new GameObject("Global");
        global.AddComponent<Cache>();
        global.AddComponent<Downloaders>().host = storage;
        global.AddComponent<PluginManager>();
        global.AddComponent<SubscribeManager>();
        global.AddComponent<PopupManager>();
        global.AddComponent<UpdateManager>();

        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(2001, 1125);
        canvas.AddComponent<GameCanvasScript>();
    }
}
