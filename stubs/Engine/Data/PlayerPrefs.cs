// Stands in for UnityEngine.PlayerPrefs: keys kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static readonly object sync = new object();
        static readonly Dictionary<string, object> values = new Dictionary<string, object>(); // int, float or string
        static string loadedFrom;

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        /// <summary>
        /// In this stub, Save only rewrites the file that each Set has already written, whereas
        /// Unity keeps Set changes in memory until Save is called or the application quits.
        /// </summary>
        public static void Save()
        {
            lock (sync) { EnsureLoaded(); Write(); }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                EnsureLoaded();
                return key != null && values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
            }
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (sync) { EnsureLoaded(); values[key] = value; Write(); }
        }

        static string Folder { get { return Application.persistentDataPath ?? ""; } }

        // Reloads whenever the persistent data folder has changed since the last load.
        static void EnsureLoaded()
        {
            string folder = Folder;
            if (loadedFrom == folder) return;
            loadedFrom = folder;
            values.Clear();
            if (folder.Length == 0) return;
            string path = Path.Combine(folder, FileName);
            if (!File.Exists(path)) return;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement e = p.Value;
                    string type = e.GetProperty("type").GetString();
                    JsonElement v = e.GetProperty("value");
                    if (type == "int") values[p.Name] = v.GetInt32();
                    else if (type == "float") values[p.Name] = v.GetSingle();
                    else values[p.Name] = v.GetString();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("PlayerPrefs: cannot read " + path + ": " + e.Message);
            }
        }

        static void Write()
        {
            string folder = Folder;
            if (folder.Length == 0) return;
            Directory.CreateDirectory(folder);
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in values)
                {
                    w.WriteStartObject(kv.Key);
                    if (kv.Value is int i) { w.WriteString("type", "int"); w.WriteNumber("value", i); }
                    else if (kv.Value is float f) { w.WriteString("type", "float"); w.WriteNumber("value", f); }
                    else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(Path.Combine(folder, FileName), stream.ToArray());
        }
    }
}
