/*
 * Describes levels and their word lists, and keeps the level catalogue as a lazily loaded JSON
 * singleton. Instance reads the persistent copy, falling back to the bundled copy and rewriting
 * the persistent file when parsing throws. Init then splits each level's words_data into
 * image/display pairs. Update merges a downloaded catalogue by level name, and Current tracks the
 * selected level by index.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class Words
{
    public string imageName;
    public string displayName;
    
    public Words(string image, string display)
    {
        imageName = image;
        displayName = display;
    }
}

[System.Serializable]
public class Level
{
    public string name;
    public int[] packages;
    public int star_count;
    
    public string words_data;
    public int filesize;

    public bool starting;
    public bool thumb_ready;
    public bool game_ready;
    public bool played;
    public bool isNew;

    private bool downloading;

    List<Words> words = new List<Words>();
    private Sprite sprite;

    
    public string PrefabName()
    {
        // Takes the text after the last space as a number and pads it to two digits, so a name
        // ending in " 7" yields "l07"; a last word that is not an integer makes int.Parse throw.
        int end = name.LastIndexOf(' ')+1;
        string s = name.Substring(end, name.Length - end);
        s = "l" + string.Format("{0:D2}", int.Parse(s));
        
        return s;
    }

    public string GetDisplayName(string name)
    {
        foreach(Words w in words)
        {
            if(w.imageName == name)
            {
                return w.displayName;
            }
        }
        return null;
    }

    public List<Words> GetWords()
    {
        return words;
    }

    public bool IsDownloading
    {
        get { return downloading; }
        set { downloading = value; }
    }

    public Sprite Sprite
    {
        get
        {
            // The thumbnail is loaded once and cached, from streaming assets for bundled levels
            // and from persistent data otherwise. If no sprite comes back, thumb_ready is cleared
            // so later reads stop retrying until it is set again.
            if (thumb_ready && sprite == null)
            {
                if (starting)
                {
                    sprite = Cache.Instance.GetSprite(Application.streamingAssetsPath + "/levels/" + name + ".jpg");
                }
                else
                {
                    sprite = Cache.Instance.GetSprite(Application.persistentDataPath + "/levels/" + name + ".jpg");
                }

                if (sprite == null)
                {
                    thumb_ready = false;
                }
            }
            return sprite;
        }
    }
}

public class Levels
{
    public int version;
    public List<Level> data = new List<Level>();
    private static string path = null;

    static Levels instance = null;
    public static Levels Instance
    {
        get
        {
            if (instance == null)
            {
                path = Application.persistentDataPath + "/data/level.json";

                if (File.Exists(path))
                {
                    try
                    {
                        string data = File.ReadAllText(path);
                        instance = JsonUtility.FromJson<Levels>(data);
                    }
                    catch (System.Exception)
                    {
                        string data = Util.ReadAllText(Application.streamingAssetsPath + "/data/level.json");
                        instance = JsonUtility.FromJson<Levels>(data);
                        // Save works here because path was set above; the unreadable persistent
                        // file is replaced by the bundled catalogue.
                        instance.Save();
                    }
                }
                else
                {
                    string data = Util.ReadAllText(Application.streamingAssetsPath + "/data/level.json");
                    instance = JsonUtility.FromJson<Levels>(data);
                }

                instance.Init();
            }
            return instance;
        }
    }

    public static Levels LoadTemp()
    {
        string data = File.ReadAllText(Application.persistentDataPath + "/tmp/level.json");
        return JsonUtility.FromJson<Levels>(data);
    }

    /// <summary>
    /// Levels are matched by name. Matched ones keep star_count, played and ready flags and take
    /// only the new packages, filesize and words_data. Unknown ones are created with isNew set. The
    /// result follows the new catalogue's order, and levels absent from it are dropped.
    /// </summary>
    public void Update(Levels newLevels)
    {
        version = newLevels.version;

        List<Level> n_data = new List<Level>();

        foreach (Level n_lv in newLevels.data)
        {
            Level lv = null;
            foreach (Level l in data)
            {
                if (l.name == n_lv.name)
                {
                    l.packages = n_lv.packages;
                    l.filesize = n_lv.filesize;
                    l.words_data = n_lv.words_data;

                    lv = l;
                    break;
                }
            }

            if(lv == null)
            {
                lv = new Level();
                lv.name = n_lv.name;
                lv.packages = n_lv.packages;
                lv.filesize = n_lv.filesize;
                lv.words_data = n_lv.words_data;
                lv.isNew = true;
                data.Add(lv);
            }
            n_data.Add(lv);
        }
        data = n_data;
        Init();
        Save();
    }

    public void Save()
    {
        string data = JsonUtility.ToJson(instance);
        File.WriteAllText(path, data);
    }

    public void Init()
    {
        foreach(Level l in data)
        {
            // words_data must hold an even number of '|'-separated parts alternating image name
            // and display name, so "cat|Cat|dog|Dog" yields two Words.
            string[] divide = l.words_data.Split('|');
            List<Words> words = l.GetWords();
            // Clearing first keeps repeated Init calls, such as the one after Update, from
            // duplicating entries.
            words.Clear();
            for(int i = 0; i < divide.Length; i += 2)
            {
                words.Add(new Words(divide[i], divide[i + 1]));
            }
        }
    }

    public List<Level> GetLevels()
    {
        return data;
    }

    int current = 0;
    public Level Current
    {
        // current is an index, so after Update reorders data it points to whatever level now sits
        // there; the setter leaves it unchanged when the level is not in the list.
        get { return data[current]; }
        set
        {
            for(int i =0; i < data.Count; i++)
            {
                if(data[i] == value)
                {
                    current = i;
                    break;
                }
            }
        }
    }

    public void Reset()
    {
        foreach (Level lv in data)
        {
            lv.star_count = 0;
        }
        Save();
    }
}
