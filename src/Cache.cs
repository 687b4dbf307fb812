/*
 * Loads sprites from image files and asset bundles, and caches them in lists. The reses list keeps
 * sprites by path and asset name, and abs keeps opened bundles by path; GetSprite(path, assetName)
 * reuses both. UnloadLevel drops entries without "theme" when the package changes, and
 * UnloadPackageAndLevel drops everything. LoadLevelFromFile keeps a separate single level bundle.
 * Update loads one reses entry about every 1/30 s while start is set.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One cached sprite, identified by bundle path and asset name.
/// </summary>
class Res
{
    public string path;
    public string assetName;
    public Sprite sprite;
    public Res(string path)
    {
        this.path = path;
    }
}

class AssetBundleItem
{
    public string path;
    public AssetBundle ab;
    public AssetBundleItem(string path)
    {
        this.path = path;
    }
}

public class Cache : MonoBehaviour
{
        List<Res> reses = new List<Res>();
    List<AssetBundleItem> abs = new List<AssetBundleItem>();

    string oldPackage = string.Empty;

    float cumu = 0;
    int current = 0;
    bool start = false;

    string oldAssetBundlePath;
    AssetBundle oldAssetBundle;

    public static Cache Instance = null;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (oldAssetBundle)
            oldAssetBundle.Unload(false);
        Instance = null;
    }

    public Sprite GetSprite(string path)
    {
        // The size depends on the path: 1290×762 when it contains "packages", otherwise 483×356.
        // The sprite rect uses these numbers, cut down to the loaded image where it is smaller.
        int width = 1290;
        int height = 762;
        
        if (path.LastIndexOf("packages") == -1)
        {
            width = 483;
            height = 356;
        }
        Sprite sprite = null;
        byte[] bytes = null;

        // Paths outside streamingAssets are read straight from disk. Paths inside it go through
        // WWW, because on some platforms that folder sits inside the app package.
        if (path.IndexOf(Application.streamingAssetsPath) == -1)
        {
            try
            {

                bytes = File.ReadAllBytes(path);
            }
            catch (System.Exception e)
            {
                
                Debug.Log(e.Message);
                // A file that cannot be read is logged, and the method returns null.
                return null;
            }
            Texture2D texture = new Texture2D( width, height,TextureFormat.RGBA4444,false);
            if (texture.width == 8 || texture.height == 8)
            {
                return null;
            }
            texture.LoadImage(bytes);
            sprite = Sprite.Create(texture, new Rect(0, 0, Mathf.Min(width, texture.width), Mathf.Min(height, texture.height)), Vector2.zero);
        }
        else
        {
            // Blocks until the request is done; the texture stays referenced by the sprite after
            // the WWW is disposed.
            WWW www = new WWW(path);
            while (!www.isDone)
            {
            }
            Texture2D texture = www.texture;
            sprite = Sprite.Create(texture, new Rect(0, 0, Mathf.Min(width, texture.width), Mathf.Min(height, texture.height)), Vector2.zero);
            www.Dispose();
        }
        return sprite;
    }

    public Sprite GetSprite(string path, string assetName)
    {
        // Linear search. A cached entry is returned even when its earlier LoadAsset gave null.
        foreach (Res res in reses)
        {
            if (res.path == path && res.assetName == assetName)
            {
                return res.sprite;
            }
        }

        AssetBundle ab = LoadFromFile(path);
        if (ab)
        {
            Res res = new Res(path);
            res.assetName = assetName;
            res.sprite = ab.LoadAsset<Sprite>(assetName);
            reses.Add(res);
            return res.sprite;
        }

        return null;
    }

    public void UnloadPackageAndLevel()
    {
        // Unload(false) frees bundle data but keeps already-loaded sprites alive. Dropping the
        // references lets them be freed later.
        for (int k = reses.Count - 1; k >= 0; k--)
        {
            Res res = reses[k];
            res.sprite = null;
        }
        reses.Clear();

        for (int i = abs.Count - 1; i >= 0; i--)
        {
            AssetBundleItem item = abs[i];
            if (item.ab)
                item.ab.Unload(false);
        }
        abs.Clear();
    }

    /// <summary>
    /// Acts only when a different package is entered. Entries whose asset name or path contains
    /// "theme" survive. Iterating backwards keeps RemoveAt from skipping items.
    /// </summary>
    public void UnloadLevel(string enterPackage)
    {
        if (oldPackage != enterPackage)
        {
            oldPackage = enterPackage;
            for (int k = reses.Count - 1; k >= 0; k--)
            {
                Res res = reses[k];
                if (res.assetName.Contains("theme"))
                {
                    continue;
                }
                res.sprite = null;
                reses.RemoveAt(k);
            }


            for (int i = abs.Count - 1; i >= 0; i--)
            {
                AssetBundleItem item = abs[i];
                if (item.path.Contains("theme"))
                {
                    continue;
                }
                if (item.ab)
                    item.ab.Unload(false);
                abs.RemoveAt(i);
            }
        }
    }

    public bool IsFinish()
    {
        return !start;
    }

    public AssetBundle LoadLevelFromFile(string path)
    {
        // Single-slot cache. Switching path calls Unload(true), which also destroys assets loaded
        // from the previous level bundle.
        if (path != oldAssetBundlePath)
        {
            oldAssetBundlePath = path;

            if (oldAssetBundle)
                oldAssetBundle.Unload(true);
            oldAssetBundle = AssetBundle.LoadFromFile(path);
        }

        return oldAssetBundle;
    }



    void Update()
    {
        if (start)
        {
            cumu += Time.deltaTime;
            // 0.03333334 s is one frame at 30 fps, so one sprite is loaded per tick to spread the
            // cost.
            if (cumu > 0.03333334f)
            {
                cumu = 0;
                AssetBundle ab = LoadFromFile(reses[current].path);
                if (ab)
                {
                    reses[current].sprite = ab.LoadAsset<Sprite>(reses[current].assetName);
                }
                current++;
                if (current >= reses.Count)
                {
                    start = false;
                    cumu = 0;
                }
            }
        }
    }


    /// <summary>
    /// Reuses a bundle already opened for this path. Otherwise it opens the bundle and records it,
    /// even when opening returned null.
    /// </summary>
    AssetBundle LoadFromFile(string path)
    {
        foreach (AssetBundleItem abi in abs)
        {
            if (abi.path == path)
            {
                return abi.ab;
            }
        }
        AssetBundleItem item = new AssetBundleItem(path);
        item.ab = AssetBundle.LoadFromFile(path);
        abs.Add(item);
        return item.ab;
    }
}
