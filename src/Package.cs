/*
 * Models theme packages and keeps their catalogue as a lazily loaded JSON singleton, loaded the
 * same way as the level catalogue. Init groups levels into packages by the ids in each level's
 * packages array, starts cover downloads and makes the first package current. Each package
 * throttles its level thumbnail downloads to four through CheckReady, which is passed as the
 * download callback. The catalogue fetches covers one at a time the same way.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;


[System.Serializable]
public class Package
{
    public int id;
    public string name;
    public string display_name;
    public string coverName;
    public bool subscription;
    public bool starting;
    public volatile bool thumb_ready;
    public bool music_ready;
    /// <summary>
    /// Index of the highest playable level in this package; LevelItem treats indexes up to and
    /// including it as unlocked.
    /// </summary>
    public int unlockLevel = 0;
    public bool isNew = true;
    public bool used;

    [System.NonSerialized]
    public AudioClip music;

    private bool enableDownload;
    private Sprite sprite;

    [System.NonSerialized]
    public bool isDownloading;
    List<Level> lv = new List<Level>();
    /// <summary>
    /// Counts level downloads started and not yet reported back; CheckReady keeps it at most 4.
    /// </summary>
    private int downloading = 0;

    public List<Level> levels
    {
        get { return lv; }
        set { lv = value; }
    }

    public Sprite Sprite
    {
        get
        {
            // As for levels, the cover is loaded once from streaming assets or persistent data,
            // and a failed load clears thumb_ready.
            if (thumb_ready && sprite == null)
            {
                if (starting)
                {
                    sprite = Cache.Instance.GetSprite(Application.streamingAssetsPath + "/packages/" + name + ".jpg");
                }
                else
                {
                    sprite = Cache.Instance.GetSprite(Application.persistentDataPath + "/packages/" + name + ".jpg");
                }

                if (sprite == null)
                {
                    thumb_ready = false;
                }
            }
            return sprite;
        }
    }

    /// <summary>
    /// Reads Sprite only so that it loads and caches the cover; returns true when a load was
    /// attempted.
    /// </summary>
    public bool PreloadSprite()
    {
        if(thumb_ready && sprite == null)
        {
            Sprite sprite = Sprite;
            return true;
        }
        return false;
    }

    public bool IsLocked()
    {
        // A subscription package is locked only while the user is not subscribed and it has not
        // been marked used, which UnlockAll sets on every package.
        if (subscription && (!SubscribeManager.Instance.IsSubscribed(false)) && used == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A null name enables downloading, and a finished level name marks that level ready. Either
    /// way it then starts downloads for levels neither ready nor downloading until four are in
    /// flight: with 3 in flight, a completion drops the count to 2 and two more start. The level
    /// catalogue is saved only when no download remains in flight.
    /// </summary>
    public void CheckReady(string lastname)
    {
        if (lastname != null)
        {
            // The guard keeps the count from going negative after StopDownloadLevel reset it while
            // downloads were still running.
            if (downloading > 0) downloading--;
            foreach (Level lv in this.levels)
            {
                if (lv.name == lastname)
                {
                    lv.thumb_ready = true;
                    if(downloading == 0)
                    {
                        Levels.Instance.Save();
                    }
                    break;
                }
            }
        }
        else
        {
            enableDownload = true;
        }

        if (enableDownload && downloading < 4)
        {
            foreach (Level lv in this.levels)
            {
                if (!lv.thumb_ready && !lv.IsDownloading)
                {
                    downloading++;
                    lv.IsDownloading = true;
                    DownloadManager.Instance.DownloadLevel(lv.name, this.CheckReady);
                    if (downloading >= 4) break;
                }
            }
        }
    }

    public void StopDownloadLevel()
    {
        downloading = 0;
        // In-flight downloads are not cancelled here. Their callbacks still mark levels ready but
        // start nothing new until CheckReady(null) is called again.
        enableDownload = false;
    }
}

[System.Serializable]
public class Packages
{
    public int version;
    public List<Package> data = new List<Package>();
    private static string path = null;

    static Packages instance = null;
    public static Packages Instance
    {
        get
        {
            if (instance == null)
            {
                path = Application.persistentDataPath + "/data/package.json";

                if (File.Exists(path))
                {
                    try
                    {
                        string data = File.ReadAllText(path);
                        instance = JsonUtility.FromJson<Packages>(data);
                    }
                    catch (System.Exception)
                    {
                        string data = Util.ReadAllText(Application.streamingAssetsPath + "/data/package.json");
                        instance = JsonUtility.FromJson<Packages>(data);
                        instance.Save();
                    }
                }
                else
                {
                    string data = Util.ReadAllText(Application.streamingAssetsPath + "/data/package.json");
                    instance = JsonUtility.FromJson<Packages>(data);
                }

                instance.Init();
            }
            return instance;
        }
    }

    public static Packages LoadTemp()
    {
        string data = File.ReadAllText(Application.persistentDataPath + "/tmp/package.json");
        return JsonUtility.FromJson<Packages>(data);
    }

    /// <summary>
    /// Packages are matched by id and take only name, display name and subscription, so
    /// unlockLevel, used, isNew and ready flags survive. New ids get a fresh Package whose isNew
    /// defaults to true. The list follows the new order, current resets to the first entry, and
    /// levels are not regrouped here.
    /// </summary>
    public void Update(Packages newPackages)
    {
        this.version = newPackages.version;

        List<Package> n_data = new List<Package>();

        foreach (Package n_p in newPackages.data)
        {
            Package p = null;
            foreach (Package pkg in data)
            {
                if (pkg.id == n_p.id)
                {
                    pkg.name = n_p.name;
                    pkg.display_name = n_p.display_name;
                    pkg.subscription = n_p.subscription;
                    p = pkg;
                    break;
                }
            }

            if(p == null)
            {
                p = new Package();
                p.id = n_p.id;
                p.name = n_p.name;
                p.display_name = n_p.display_name;
                p.subscription = n_p.subscription;

                this.data.Add(p);
            }
            n_data.Add(p);
        }
        data = n_data;

        current = data[0];
        this.Save();
    }

    public void Save()
    {
        string data = JsonUtility.ToJson(instance);
        File.WriteAllText(path, data);
    }

    /// <summary>
    /// Rebuilds every package's level list from the level catalogue, so a level listing several ids
    /// appears in several packages. A new level inside a package that is still new loses its isNew
    /// flag, and the level catalogue is saved only if that happened.
    /// </summary>
    public void PackUpLevels()
    {
        bool packageNew = false;
        foreach (Package lvp in data)
        {
            lvp.levels.Clear();
            List<Level> lvs = Levels.Instance.GetLevels();
            foreach (Level lv in lvs)
            {
                if (System.Array.Exists(lv.packages, e => e == lvp.id))
                {
                    if (lvp.isNew && lv.isNew)
                    {
                        lv.isNew = false;
                        packageNew = true;
                    }
                    lvp.levels.Add(lv);
                }
            }
        }

        if (packageNew)
        {
            Levels.Instance.Save();
        }
    }

    /// <summary>
    /// Starts at most one cover download per call. It skips the package whose download just
    /// finished and saves the catalogue. It then begins the first remaining package that is neither
    /// ready nor downloading. Each completion calls back here to start the next one.
    /// </summary>
    public void CheckReady(string lastname)
    {
        foreach (Package pkg in data)
        {
            if(lastname != null && pkg.name == lastname)
            {
                this.Save();
                continue;
            }
            else
            {
                if (!pkg.thumb_ready && !pkg.isDownloading)
                {
                    pkg.isDownloading = true;
                    DownloadManager.Instance.DownloadPackage(pkg.name, this.CheckReady);
                    break;
                }
            }
        }
    }

    float[] normalized;
    public void Init()
    {
        PackUpLevels();

        normalized = new float[data.Count];
        for(int i = 0; i < this.data.Count; i++)
        {
            normalized[i] = (float)i / (this.data.Count - 1);
        }

        this.CheckReady(null);
        current = data[0];
    }

    Package current;
    public Package Current
    {
        get { return current; }
        // Selecting a package clears its isNew flag once and saves, so ThemeItem stops showing its
        // new flag.
        set
        {
            current = value;

            if (current.isNew)
            {
                current.isNew = false;
                Save();
            }
        }
    }

    public Package GetPackageByIndex(int index)
    {
        return data[index];
    }

    /// <summary>
    /// Moves to the next package unless it is a locked subscription package, in which case it
    /// returns false and keeps the current one. At the last package it stays there, re-enables its
    /// downloads and returns true.
    /// </summary>
    public bool PackageNext()
    {
        int i = GetCurrentIndex();
        if (i < data.Count - 1)
        {
            i++;

            if (data[i].subscription && !SubscribeManager.Instance.IsSubscribed(true) && data[i].used == false)
            {
                i--;
                return false;
            }
        }

        data[i].CheckReady(null);
        Current = data[i];

        return true;
    }

    public int GetCurrentIndex()
    {
        for(int i =0; i < data.Count; i++)
        {
            if(data[i] == current) return i;
        }
        return 0;
    }

    public int GetCurrentLevelIndex()
    {
        Level lv = Levels.Instance.Current;
        for (int i = 0; i < current.levels.Count; i++)
        {
            if (lv == current.levels[i]) return i;
        }
        return 0;
    }

    public void Reset()
    {
        foreach (Package p in data)
        {
            p.unlockLevel = 0;
        }
        Save();
    }

    public string GetNotReadyCoverName()
    {
        foreach (Package p in data)
        {
            if (!p.thumb_ready)
            {
                return p.coverName;
            }
        }
        return string.Empty;
    }

    public bool CheckThumbReady(string name)
    {
        foreach (Package p in data)
        {
            if (p.name == name)
            {
                p.music_ready = true;
                return p.thumb_ready;
            }
        }
        return false;
    }

    public bool CheckMusicReady(string name)
    {
        foreach (Package p in data)
        {
            if (p.name == name)
            {
                p.thumb_ready = true;
                return p.music_ready;
            }
        }
        return false;
    }

    public void UnlockAll()
    {
        foreach(Package p in data)
        {
            p.used = true;
        }
        Save();
    }
}
