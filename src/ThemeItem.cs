/*
 * Draws one theme page card with its name, cover or loading image, stars collected out of five per
 * level, lock icon and new flag. A PackageReady message retries the cover one frame later for
 * cards still showing the loading image. Clicking an unlocked package with a ready cover opens its
 * level list and destroys the theme panel. Clicking a locked one opens the subscription panel and
 * sends an event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ThemeItem : MonoBehaviour
{
    public Text themeNameText;
    public Text starCountText;
    public GameObject lockIcon;
    public Image themeBG;
    public GameObject newFlag;

    /// <summary>
    /// Set once this card shows the real cover, so later PackageReady messages are ignored.
    /// </summary>
    volatile bool packageReady = false;
    Package package;

    private void Awake()
    {
        Messenger.AddListener("PackageReady", PackageReady);

        if(GameManager.Instance.IsPhone == false)
        {
            Vector3 themeNamePosition = themeNameText.transform.localPosition;
            // On non-phone layouts the title is raised by 80 units.
            themeNameText.transform.localPosition = new Vector3(themeNamePosition.x, themeNamePosition.y + 80, themeNamePosition.z);
        }
    }

    public void Render(int pageIndex)
    {
        //응답이 없을 수도 있으니 미리 로드
        package = Packages.Instance.GetPackageByIndex(pageIndex);

        themeNameText.text = package.display_name;

        if(package.Sprite != null)
        {
            packageReady = true;
            themeBG.sprite = package.Sprite;
        }
        else
        {
            packageReady = false;
            themeBG.sprite = Resources.Load<Sprite>("Image/choosetheme_pic_loading@3x");
        }

        int cnt = 0;
        for (int i = 0; i < package.levels.Count; i++)
        {
            cnt += package.levels[i].star_count;
        }
        // Twelve levels with 30 stars earned show "30 / 60".
        starCountText.text = cnt.ToString() + " / " + (5 * package.levels.Count).ToString();

        if (package.IsLocked())
        {
            lockIcon.SetActive(true);
        }
        else
        {
            lockIcon.SetActive(false);
        }

        if (package.isNew)
        {
            newFlag.SetActive(true);
        }
        else
        {
            newFlag.SetActive(false);
        }
    }

    public void OnClickPackage()
    {
        AudioManager.Instance.PlaySound();
        // Clicks on covers still loading are ignored, though the click sound has already played.
        if (package == null || !package.thumb_ready)
        {
            return;
        }

        if (!package.IsLocked())
        {
            package.CheckReady(null);
            Packages.Instance.Current = package;
            Cache.Instance.UnloadLevel(package.name);
            GameManager.Instance.DynamicLoadObject(Constants.LevelPanel);
            // The theme panel is removed immediately, after the level panel has been created.
            DestroyImmediate(GameObject.Find("/Canvas/ThemePanel"));
        }
        else
        {
            GameManager.Instance.DynamicLoadObject(Constants.SubscribePanel);
            GameManager.Instance.SendEvent("subscription_popup", "trigger", package.display_name);
        }
        
    }

    public void PackageReady()
    {
        if(!packageReady)
        {
            StartCoroutine(PackageReadyDelay());
            Native.Instance.CrashLog("StartCoroutine PackageReady PackageReadyDelay");
        }
    }

    public IEnumerator PackageReadyDelay()
    {
        yield return null;
        // package stays null if PackageReady fires before Render has run.
        if (package != null && package.Sprite != null)
        {
            packageReady = true;
            themeBG.sprite = package.Sprite;
        }
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("PackageReady", PackageReady);
    }
}
