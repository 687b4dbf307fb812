// Stand-in for the Unity engine: assets (Texture2D, Sprite, AudioClip, Material), AudioSource,
// Camera, Canvas, Resources and AssetBundle. Assets come from a table filled by StandIn.AddAsset;
// missing art gets a blank placeholder named after the path's last segment.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { RGBA4444 = 13 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data) => true;
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture?.name ?? "" };
        }
    }

    public sealed class AudioClip : Object { }

    public class Material : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        [NonSerialized] bool m_Playing;

        public bool isPlaying => m_Playing;
        public void Play() { m_Playing = clip is not null; }
        public void Stop() { m_Playing = false; }
    }

    // There is no camera in the stand-in.
    public sealed class Camera : Behaviour
    {
        public static Camera main => null;
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Assets.Load(path, typeof(T));
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null || !File.Exists(path)) return null;
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public T LoadAsset<T>(string name) where T : Object => (T)Assets.Load(name, typeof(T));

        // The bundle object goes away, as in Unity; the shared asset table is left as it is.
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    // The stand-in's asset table: Resources.Load paths and AssetBundle asset names, case-insensitive.
    internal static class Assets
    {
        static readonly Dictionary<string, Object> table = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        internal static string LastSegment(string path)
        {
            path = (path ?? "").TrimEnd('/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        internal static void Add(string path, Object asset)
        {
            // A GameObject leaves the scene and becomes an asset, as a prefab is.
            if (asset is GameObject go && !go.m_IsAsset)
            {
                bool was = go.ActiveInScene;
                Transform t = go.m_Transform;
                if (t.m_Parent is null) Scene.roots.Remove(go); else t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
                go.m_IsAsset = true;
                Scene.ActivationChanged(go, was);
            }
            table[path] = asset;
        }

        internal static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (table.TryGetValue(path, out Object found) && !Object.IsNull(found))
            {
                if (type.IsInstanceOfType(found)) return found;
                if (found is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            return Placeholder(path, type);
        }

        // Missing art gets a blank placeholder, made once per path and type; anything else is null.
        static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type != typeof(Sprite) && type != typeof(Texture2D) && type != typeof(AudioClip) && type != typeof(Material)) return null;
            string key = type.Name + ":" + path.ToLowerInvariant();
            if (placeholders.TryGetValue(key, out Object cached)) return cached;
            string name = LastSegment(path);
            Object made;
            if (type == typeof(Sprite))
                made = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D)) made = new Texture2D(100, 100);
            else if (type == typeof(AudioClip)) made = new AudioClip();
            else made = new Material();
            made.name = name;
            placeholders[key] = made;
            return made;
        }

        internal static void Clear()
        {
            table.Clear();
            placeholders.Clear();
        }
    }
}
