/*
 * Shows the level-complete screen. On creation it pauses music and the game, records the star
 * result, unlocks the next level of the current package when this level was the last unlocked one,
 * and reports a completion event. Start plays the completion sound, fills in the time and prepares
 * one big star per earned star. Update uses the per-slot ready, accs and totals arrays as timers
 * that fire star rays. Replay, Next and Home leave the panel: they start a game through
 * PopupManager, download a level first, or load the theme panel. StartGame loads the level bundle
 * and replaces the panel's parent, and OnDestroy lifts the pause.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public partial class CompletePanel : MonoBehaviour
{
    public Transform titleBG;
    public Text timeText;
    public GameObject[] bigStars;
    public GameObject[] padStars;
    /// <summary>
    /// Stars earned this run, read from GameTimer in Awake; it decides how many of the five big
    /// stars Start keeps.
    /// </summary>
    int starCount = 0;
    /// <summary>
    /// One-based: ReadyForRay uses slot starIndex - 1, so the value must be at least 1 whenever
    /// that method runs.
    /// </summary>
    int starIndex = 0;

    GameObject particle;
    /// <summary>
    /// Timers for the five star slots. A slot counts only while ready is true; accs holds the
    /// elapsed seconds and totals the wait before the next ray.
    /// </summary>
    bool[] ready = new bool[5];
    float[] accs = new float[5];
    float[] totals = new float[5];
    bool blockTouch;
    /// <summary>
    /// Next sets this false once SetNextLevel has chosen a level, and StartGame sets it true again.
    /// While it is false, Next skips SetNextLevel and Replay first calls BackLastLevel, so repeated
    /// taps do not move the level twice.
    /// </summary>
    bool loadFinished = true;

    void Awake()    
    {
        // Tablet-style layouts recentre the panel, scale it up slightly and move the title
        // background down 220 units.
        if (!GameManager.Instance.IsPhone)
        {
            transform.localPosition = new Vector3(0, 0, 0);
            transform.localScale = new Vector3(1.026f, 1.026f, 1);

            titleBG.localPosition = new Vector3(0, -220, 0);
        }

        AudioManager.Instance.PauseMusic();
        GameManager.Instance.Pause = true;

        // level.played is set on every completion, but Save is only called when this run beats the
        // stored star count.
        Level level = Levels.Instance.Current;
        level.played = true;
        starCount = GameTimer.Instance.GetStarCount();
        if (level.star_count < starCount)
        {
            level.star_count = starCount;
            Levels.Instance.Save();
        }

        Package package = Packages.Instance.Current;
        // Unlocks a level only when the completed level's index equals unlockLevel. Example:
        // unlockLevel 3 with current index 3 becomes 4, while replaying index 1 leaves it at 3.
        if (package.unlockLevel == Packages.Instance.GetCurrentLevelIndex())
        {
            package.unlockLevel++;
            Packages.Instance.Save();
        }

        particle = GameManager.Instance.DynamicLoadSprite("Particle", null);

        // RunningTime is cast to int. The four keys line up with the two strings in vals followed
        // by the two numbers in nums.
        int runningTime = (int)GameTimer.Instance.RunningTime;
        var args = new string[] { "scene_id", "theme_name", "complete_time", "stars" };
        var vals = new string[] { level.name, package.display_name };
        var nums = new int[] { runningTime, starCount };
        GameManager.Instance.SendEvent("scene_complete", args, vals, nums);
        Native.Instance.CrashLog("CompletePanel");
    }

    void Start()
    {
        AudioManager.Instance.PlaySound("game_complete");
        timeText.text = GameTimer.Instance.GetTimeText();

        // Earned stars (index below starCount) are scaled to 2.5, raised 25 units, made fully
        // transparent and hidden so that ShowStar can reveal them; the rest are destroyed. With
        // starCount 3, stars 0 to 2 stay and stars 3 and 4 go.
        for (int i = 0; i < 5; i++)
        {
            if (i < starCount)
            {
                bigStars[i].transform.localScale = new Vector3(2.5f, 2.5f, 1);
                bigStars[i].transform.localPosition += new Vector3(0, 25, 0);

                bigStars[i].GetComponent<Image>().color = new Color(1, 1, 1, 0);
                bigStars[i].SetActive(false);
            }
            else
            {
                Destroy(bigStars[i]);
            }
        }

        ShowStar();
    }
 
    /// <summary>
    /// Arms slot starIndex - 1 with a zero wait and removes its small star. Because Update fires
    /// only when accs exceeds totals, the first frame just adds deltaTime and the next frame fires.
    /// </summary>
    void ReadyForRay()
    {
        ready[starIndex - 1] = true;
        totals[starIndex - 1] = 0;
        Destroy(padStars[starIndex - 1]);
    }

    /// <summary>
    /// Random wait from 0 to 2 seconds, since Random.value lies between 0 and 1.
    /// </summary>
    float GetWaitTime()
    {
        return UnityEngine.Random.value * 2;
    }

    /// <summary>
    /// Re-arms the slot with its elapsed time reset and a fresh random wait, then destroys the
    /// finished ray.
    /// </summary>
    void RemoveSelf(GameObject ray, int index)
    {
        ready[index] = true;
        accs[index] = 0.0f;
        totals[index] = GetWaitTime();
        Destroy(ray);
    }

    /// <summary>
    /// Each armed slot adds frame time until it passes its wait, then disarms and fires one ray. A
    /// single random draw adds a second ray above 0.6 and a third above 0.95, so about 40% of
    /// bursts have two or more rays and 5% have three.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < ready.Length; i++)
        {
            if (ready[i])
            {
                if (accs[i] > totals[i])
                {
                    ready[i] = false;
                    MakeStarRay(i);

                    float prob = UnityEngine.Random.value;
                    if (prob > 0.6f)
                    {
                        MakeStarRay(i);
                    }

                    if (prob > 0.95f)
                    {
                        MakeStarRay(i);
                    }
                }
                else
                {
                    accs[i] += Time.deltaTime;
                }
            }
        }
    }

    public void Replay()
    {
        // Both this check and the ones in Next and Home ignore taps while blockTouch is set.
        if (blockTouch)
            return;

        // A false flag means Next already advanced the level without starting a game, so the
        // previous level is restored first; resetting the flag makes this happen once.
        if (!loadFinished)
        {
            loadFinished = true;
            GameLevel.Instance.BackLastLevel();
        }

        AudioManager.Instance.PlaySound();
        Destroy(particle);
        particle = null;
        // CheckNeedShowAds flips on each call, so for non-subscribers consecutive starts alternate
        // between an interstitial and the plain play prompt.
        if (PopupManager.Instance.CheckNeedShowAds())
        {
            PopupManager.Instance.ShowInterstitialAds(StartGame);
        }
        else
        {
            PopupManager.Instance.StartGame(StartGame);
        }

        var args = new string[] { "scene_id", "theme_name"};
        var vals = new string[] { Levels.Instance.Current.name, Packages.Instance.Current.display_name };
        GameManager.Instance.SendEvent("scene_restart", args, vals);
    }

    public void Next()
    {
        if (blockTouch)
            return;

        AudioManager.Instance.PlaySound();

        // The short-circuit keeps a retry after an unfinished load from advancing the level again.
        // When loadFinished is true and SetNextLevel returns false, the panel goes Home.
        if (!loadFinished || GameLevel.Instance.SetNextLevel())
        {
            loadFinished = false;
            Destroy(particle);
            particle = null;

            Level level = Levels.Instance.Current;
            Package package = Packages.Instance.Current;

            var args = new string[] { "scene_id", "theme_name"};
            var vals = new string[] { level.name, package.display_name };
            if (level.played)
            {
                GameManager.Instance.SendEvent("scene_play_again", args, vals);
            }

            // A ready level starts directly. Otherwise, with network, the download begins with
            // CheckAdsReady as its completion callback while an ad or the loading overlay shows;
            // CheckGameFileReady then starts play only once game_ready is set. Without network
            // only a dialog appears, and loadFinished stays false.
            if (level.game_ready)
            {
                AudioManager.Instance.ResumeMusic();

                if (PopupManager.Instance.CheckNeedShowAds())
                {
                    PopupManager.Instance.ShowInterstitialAds(StartGame);
                }
                else
                {
                    PopupManager.Instance.StartGame(StartGame);
                }
            }
            else if (PluginManager.netAvailable)
            {
                AudioManager.Instance.ResumeMusic();
                DownloadManager.Instance.DownloadGame(level.name, CheckAdsReady);
                if (PopupManager.Instance.CheckNeedShowAds())
                {
                    PopupManager.Instance.ShowInterstitialAds(CheckGameFileReady);
                }
                else
                {
                    PopupManager.Instance.ShowLoading(CheckGameFileReady);
                }
                Messenger.DispatchEvent<int>("ReadyDownload", level.filesize);
            }
            else
            {
                DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
            }
        }
        else
        {
            Home();
        }
    }

    public void CheckAdsReady(string lastname)
    {
        StartCoroutine(CheckAdsReadyDelay(lastname));
        Native.Instance.CrashLog("CheckAdsReady CheckAdsReadyDelay 1");
    }

    /// <summary>
    /// Waits one frame, then marks the level ready and saves. The overlay's play button is offered
    /// here only when no interstitial is showing; otherwise PopupManager offers it when the ad
    /// closes.
    /// </summary>
    IEnumerator CheckAdsReadyDelay(string lastname)
    {
        yield return null;
        Levels.Instance.Current.game_ready = true;
        Levels.Instance.Save();

        if (!PopupManager.Instance.IsAdsShowing())
        {
            PopupManager.Instance.DestroyAdsLoading();
        }
    }

    /// <summary>
    /// Callback of the ad or loading overlay; it does nothing until the download has set
    /// game_ready.
    /// </summary>
    void CheckGameFileReady()
    {
        if (Levels.Instance.Current.game_ready)
        {
            StartGame();
        }
    }

    void StartGame()
    {
        loadFinished = true;
        Level level = Levels.Instance.Current;
        string bundlePath = "";

        // Starting levels are read from streaming assets, and all others from the persistent data
        // folder.
        if (level.starting)
        {
            bundlePath = Application.streamingAssetsPath + "/levels/" + level.name;
        } else {
            bundlePath = Application.persistentDataPath + "/levels/" + level.name;
        }
        AssetBundle bundle = Cache.Instance.LoadLevelFromFile(bundlePath);
        GameObject obj = null;

        if (bundle != null)
        {
            obj = bundle.LoadAsset<GameObject>(level.PrefabName().ToUpper());
        }

        // If either the bundle or the upper-cased prefab is missing, game_ready is cleared so a
        // later Next downloads the level again, and the level panel replaces this one.
        if (bundle != null && obj != null)
        {
            Destroy(transform.parent.gameObject);

            var args = new string[] { "scene_id", "theme_name"};
            var vals = new string[] { level.name, Packages.Instance.Current.display_name };
            GameManager.Instance.SendEvent("scene_start", args, vals);

            GameManager.Instance.InstantiateGameObjectSync(obj, level.PrefabName().ToUpper());
        }
        else
        {    
            Levels.Instance.Current.game_ready = false;
            Destroy(transform.parent.gameObject);
            GameManager.Instance.DynamicLoadObject(Constants.LevelPanel);
        }
    }

    public void Home()
    {
        if (blockTouch)
            return;

        AudioManager.Instance.PlaySound();
        Destroy(transform.parent.gameObject);

        GameManager.Instance.DynamicLoadObject(Constants.ThemePanel);
        AudioManager.Instance.PlayMainMusic(true);

        // The frame rate is set to 60 when returning to the theme panel.
        Application.targetFrameRate = 60;
    }

    IEnumerator UnblockTouch()
    {
        // Re-enables taps 1.25 seconds after the coroutine starts.
        yield return new WaitForSeconds(1.25f);
        blockTouch = false;
    }

    /// <summary>
    /// Runs however the panel closes, so the pause set in Awake is lifted here; the managers may
    /// already be gone, hence the null checks.
    /// </summary>
    private void OnDestroy()
    {
        if (particle)
        {
            Destroy(particle);
        }

        GameManager gm = GameManager.Instance;
        if (gm != null)
        {
            gm.Pause = false;
        }

        AudioManager am = AudioManager.Instance;
        if (am != null)
        {
            am.DelayResumeMusic();
        }
    }
}
