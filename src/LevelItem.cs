/*
 * Fills one row of the level list with two levels of the current package, the top slot at Index*2
 * and the bottom at Index*2+1. Each slot shows the thumbnail with stars when unlocked, a grayscale
 * material when locked, or a placeholder when no thumbnail has loaded. thumbReady records which
 * slots still need a thumbnail, so a ThumbReady message retries only those, one frame later. A
 * click on an unlocked slot selects the level and either starts it or downloads it behind an ad or
 * loading popup.
 */
using DG.Tweening;
using OneP.InfinityScrollView;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : InfinityBaseItem
{
    public Image[] images;
    public Image[] stars1;
    public Image[] stars2;
    public GameObject[] newLevels;
    public GameObject[] displays;
    private GameObject levelPanel;
    /// <summary>
    /// Index 0 is the top slot and 1 the bottom; true means the slot needs no further thumbnail
    /// update.
    /// </summary>
    private bool[] thumbReady = new bool[2];

    private void Awake()
    {
        // Removed again in OnDestroy, so only live items react to ThumbReady.
        Messenger.AddListener("ThumbReady", ThumbReady);
    }

    public override void Reload(InfinityScrollView _infinity, int _index)
    {
        base.Reload(_infinity, _index);
        levelPanel = _infinity.transform.parent.gameObject;

        Reload(true, Index * 2);
        Reload(false, Index * 2+1);
    }

    private void Reload(bool top, int index)
    {
        Image image = images[0];
        GameObject newLevelFlag = newLevels[0];
        Image[] stars = stars1;
        if (!top)
        {
            image = images[1];
            newLevelFlag = newLevels[1];
            stars = stars2;
        }

        Package pkg = Packages.Instance.Current;
        // With an odd level count the last row has no bottom level. With 7 levels, row 3 covers
        // indexes 6 and 7, so the bottom slot is hidden and marked ready so ThumbReady skips it.
        // The slot is shown again when the item is reused for a full row.
        if (pkg.levels.Count % 2 != 0)
        {
            if (index >= pkg.levels.Count)
            {
                newLevelFlag.transform.parent.gameObject.SetActive(false);
                thumbReady[top ? 0 : 1] = true;
                return;
            }
            else
            {
                newLevelFlag.transform.parent.gameObject.SetActive(true);
            }
        }

        if (index >= pkg.levels.Count) return;

        Level level = pkg.levels[index];
        if(level.Sprite != null)
        {
            image.sprite = level.Sprite;
            // Levels up to and including unlockLevel are playable; star_count fills that many of
            // the five stars, so 3 gives three full and two empty.
            if (index <= pkg.unlockLevel)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (level.star_count > i)
                    {
                        stars[i].sprite = Resources.Load<Sprite>("Image/choosescene_star@3x");
                    }
                    else
                    {
                        stars[i].sprite = Resources.Load<Sprite>("Image/choosescene_star_empty@3x");
                    }
                }
                stars[0].transform.parent.gameObject.SetActive(true);
                image.material = null;
            }
            else
            {
                stars[0].transform.parent.gameObject.SetActive(false);
                image.material = Resources.Load<Material>("Materials/UIGrayScale");
            }

            if (top)
            {
                thumbReady[0] = true;
            }
            else
            {
                thumbReady[1] = true;
            }

        }
        else
        {
            // Placeholder until the thumbnail arrives; a false thumbReady lets ThumbReady fill it
            // later.
            image.sprite = Resources.Load<Sprite>("Image/choosescene_pic_msk2@3x");
            stars[0].transform.parent.gameObject.SetActive(false);

            if (top)
            {
                thumbReady[0] = false;
            }
            else
            {
                thumbReady[1] = false;
            }
        }

        if (level.isNew)
        {
            newLevelFlag.SetActive(true);
        }
        else
        {
            newLevelFlag.SetActive(false);
        }
    }

    /// <summary>
    /// Hit-tests each active child rect at a screen position using the main camera. The child named
    /// "Bottom" selects the row's odd index and any other hit child the even one. Only the first
    /// hit is handled.
    /// </summary>
    public void OnPointerClick(Vector2 position)
    {
        foreach (Transform trans in this.transform)
        {
            Vector2 hitPoint;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(trans.GetComponent<RectTransform>(),
                position, Camera.main, out hitPoint))
            {
                if (trans.gameObject.activeSelf && trans.GetComponent<RectTransform>().rect.Contains(hitPoint))
                {
                    int selectIndex = Index * 2;
                    if (trans.gameObject.name == "Bottom")
                    {
                        selectIndex = Index * 2 + 1;
                    }

                    if (selectIndex <= Packages.Instance.Current.unlockLevel)
                    {
                        // The selection is stored in Levels.Instance.Current because
                        // CheckAdsReadyDelay and CheckGameFileReady read it back from there.
                        Level lv = Packages.Instance.Current.levels[selectIndex];
                        Levels.Instance.Current = lv;

                        if (lv.game_ready)
                        {
                            if (PopupManager.Instance.CheckNeedShowAds())
                            {
                                PopupManager.Instance.ShowInterstitialAds(StartGame);
                            }
                            else
                            {
                                PopupManager.Instance.StartGame(StartGame);
                            }
                        }
                        else
                        {
                            if (PluginManager.netAvailable)
                            {
                                // The download and the popup run together. The download callback
                                // marks the level ready and saves it, and the popup callback
                                // CheckGameFileReady starts the game only if game_ready is already
                                // true by then.
                                DownloadManager.Instance.DownloadGame(lv.name, CheckAdsReady);

                                if (PopupManager.Instance.CheckNeedShowAds())
                                {
                                    PopupManager.Instance.ShowInterstitialAds(CheckGameFileReady);
                                }
                                else
                                {
                                    PopupManager.Instance.ShowLoading(CheckGameFileReady);
                                }

                                Messenger.DispatchEvent<int>("ReadyDownload", lv.filesize);
                            }
                            else
                            {
                                DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
                            }
                        }
                    }
                    else
                    {
                        Level lv = Packages.Instance.Current.levels[selectIndex];
                        // A locked level gives no response unless its thumbnail is missing and
                        // there is no network, in which case the connection dialog is shown.
                        if (lv.Sprite == null && !PluginManager.netAvailable)
                        {
                            DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
                        }
                    }
                    break;
                }
            }
        }
    }

    public void CheckAdsReady(string lastname)
    {
        StartCoroutine(CheckAdsReadyDelay(lastname));
        Native.Instance.CrashLog("StartCoroutine CheckAdsReady CheckAdsReadyDelay");
    }

    IEnumerator CheckAdsReadyDelay(string lastname)
    {
        // Waits one frame before marking the level ready and saving the catalogue;
        // DestroyAdsLoading is called only when no ad is showing.
        yield return null;
        Levels.Instance.Current.game_ready = true;
        Levels.Instance.Save();
        if (!PopupManager.Instance.IsAdsShowing())
        {
            PopupManager.Instance.DestroyAdsLoading();
        }

    }

    void CheckGameFileReady()
    {
        if (Levels.Instance.Current.game_ready)
        {
            StartGame();
        }
    }

    void StartGame()
    {
        GameManager.Instance.LoadAssetLevelSync();
        Destroy(levelPanel);
    }

    public void ThumbReady()
    {
        // Only slots still lacking a thumbnail are retried, so slots that already show theirs are
        // not redrawn on each message.
        if(!thumbReady[0])
        {
            StartCoroutine(ThumbReadyTopDelay());
            Native.Instance.CrashLog("StartCoroutine ThumbReady ThumbReadyTopDelay");
        }

        if (!thumbReady[1])
        {
            StartCoroutine(ThumbReadyBottomDelay());
            Native.Instance.CrashLog("StartCoroutine ThumbReady ThumbReadyBottomDelay");
        }
    }

    public IEnumerator ThumbReadyTopDelay()
    {
        // Waits a frame before checking the sprite. Unlike Reload, it does not refresh star
        // sprites or the new-level flag; it only sets the image, the material and the star
        // container.
        yield return null;
        Package pkg = Packages.Instance.Current;
        Level level = pkg.levels[Index * 2];

        if (level.Sprite != null)
        {
            images[0].sprite = level.Sprite;
            thumbReady[0] = true;
            if (Index*2 <= pkg.unlockLevel)
            {
                images[0].material = null;
                stars1[0].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                images[0].material = Resources.Load<Material>("Materials/UIGrayScale");
            }
        }
    }

    public IEnumerator ThumbReadyBottomDelay()
    {
        yield return null;
        Package pkg = Packages.Instance.Current;
        // This runs only while thumbReady[1] is false, and Reload never leaves it false for the
        // hidden slot of an odd-sized last row.
        Level level = pkg.levels[Index * 2 + 1];

        if (level.Sprite != null)
        {
            images[1].sprite = level.Sprite;
            thumbReady[1] = true;
            if (Index*2+1 <= pkg.unlockLevel)
            {
                images[1].material = null;
                stars2[0].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                images[1].material = Resources.Load<Material>("Materials/UIGrayScale");
            }
        }
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("ThumbReady", ThumbReady);
    }
}
