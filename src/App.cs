/*
 * Keeps app-wide version numbers and a particle value as a lazily loaded singleton. The first
 * Instance read prefers the writable JSON under persistent data and falls back to the bundled copy
 * under streaming assets. LoadTemp parses a downloaded copy from the tmp folder, which Update
 * copies onto the singleton and then saves.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class App
{
    public int version;
    public int force_update_version;
    public int particle;
    private static string path = null;
    private static App instance = null;

    public static App Instance
    {
        get
        {
            if (instance == null)
            {
                path = Application.persistentDataPath + "/data/app.json";

                if (File.Exists(path))
                {
                    string data = File.ReadAllText(path);
                    instance = JsonUtility.FromJson<App>(data);
                }
                else
                {
                    string data = Util.ReadAllText(Application.streamingAssetsPath + "/data/app.json");
                    instance = JsonUtility.FromJson<App>(data);
                }
            }
            return instance;
        }
    }

    public static App LoadTemp()
    {
        string data = File.ReadAllText(Application.persistentDataPath + "/tmp/app.json");
        return JsonUtility.FromJson<App>(data);
    }

    public void Update(App newApp)
    {
        version = newApp.version;
        force_update_version = newApp.force_update_version;
        particle = newApp.particle;

        Save();
    }

    public void Save()
    {
        string data = JsonUtility.ToJson(instance);
        // path is set only by the Instance getter, so Instance must be read before Save runs.
        File.WriteAllText(path, data);
    }
}
