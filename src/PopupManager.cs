/*
 * Decides when the rate-us and notification prompts appear and drives interstitial ads behind a
 * loading overlay. The prompts depend on PlayerPrefs flags and stored times. CheckNeedShowAds
 * alternates, so only every second call asks for an ad. ShowInterstitialAds, ShowLoading and
 * StartGame open the AdsLoading overlay and keep the callback. The state field then moves from
 * Wait through Show to Close as native ad messages and 5-second timeouts arrive, and the play
 * button is offered once the current level is game_ready.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so callers need this object awake before using it.
    /// </summary>
    public static PopupManager Instance = null;
    private int showAppleRateUs;
    bool showRateUs;
    bool showNotification;
    bool showInterstitial;
    bool isAdsShowing = false;
    GameObject adsLoading;

    private enum State
    {
        None,
        Wait,
        Show,
        Close
    }

    /// <summary>
    /// InterstitialClosed compares with less-than, which relies on the declared order None, Wait,
    /// Show, Close.
    /// </summary>
    private State state = State.None;

    /// <summary>
    /// Callback given to the overlay's play button; each ShowLoading or ShowInterstitialAds call
    /// replaces it.
    /// </summary>
    Action OnInterstitialClosed = null;

    private void Awake()
    {
        Instance = this;
        showAppleRateUs = PlayerPrefs.GetInt("showAppleRateUs", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The first call in a session tries the rate-us panel, the second schedules the notification
    /// prompt, and later calls do nothing. A maybe_later_rate of 0 shows the panel at once, while 1
    /// waits until a day has passed; a refused attempt still uses up the first call. The result is
    /// true only when the notification is scheduled.
    /// </summary>
    public bool ShowRateUs(string trigger)
    {
        if (!showRateUs)
        {
			showRateUs = true;
			if (PlayerPrefs.GetInt ("maybe_later_rate", 0) == 0) 
			{
				GameManager.Instance.DynamicLoadObject (Constants.RateUsPanel);
				GameManager.Instance.SendEvent ("rateus_popup", "trigger", trigger);
			} else if (PlayerPrefs.GetInt ("maybe_later_rate") == 1) 
			{
				if (!CheckPassOneDay ()) 
				{
					return false;
				}

				PlayerPrefs.SetInt ("maybe_later_rate", 0);
				GameManager.Instance.DynamicLoadObject (Constants.RateUsPanel);
				GameManager.Instance.SendEvent ("rateus_popup", "trigger", trigger);
			}
        }
        else if (!showNotification)
        {
            showNotification = true;
			StartCoroutine(ShowNotification(trigger));

            Native.Instance.CrashLog("StartCoroutine ShowNotification");
            
            return true;
        }

		return false; 
    }

	private IEnumerator ShowNotification(string trigger)
	{
        // After one second, flag 0 shows the notification, 1 shows it only once a week has passed
        // since maybe_time, and 2 never shows it.
        yield return new WaitForSeconds(1);

        switch (PlayerPrefs.GetInt("notification_flag"))
        {
            case 0:

                GameManager.Instance.DynamicLoadObject(Constants.NotificationPanel);
                GameManager.Instance.SendEvent("notification_popup", "trigger", trigger);

                break;

            case 1:

                if (CheckPassOneWeek())
                {
                    GameManager.Instance.DynamicLoadObject(Constants.NotificationPanel);
                    GameManager.Instance.SendEvent("notification_popup", "trigger", trigger);
                }

                break;

            case 2:

                break;
        }
    }

	private bool CheckPassOneDay()
	{
		DateTime datetime = Convert.ToDateTime(PlayerPrefs.GetString("maybe_time_rate"));

		TimeSpan t1 = new TimeSpan(datetime.Ticks);
		TimeSpan t2 = new TimeSpan(DateTime.Now.Ticks);
		// Duration makes the difference absolute, so a stored time in the future counts as well.
		// Example: a time 30 hours ago gives Days 1, so the result is true.
		TimeSpan t3 = t1.Subtract(t2).Duration();

		if (t3.Days >= 1)
		{
			return true;
		}

		return false;
	}

    private bool CheckPassOneWeek()
    {
        DateTime datetime = Convert.ToDateTime(PlayerPrefs.GetString("maybe_time"));

        TimeSpan t1 = new TimeSpan(datetime.Ticks);
        TimeSpan t2 = new TimeSpan(DateTime.Now.Ticks);
        TimeSpan t3 = t1.Subtract(t2).Duration();

        // Same measure as CheckPassOneDay, with a seven-day threshold.
        if (t3.Days >= 7)
        {
            return true;
        }

        return false;
    }

    public bool CheckNeedShowAds()
    {
        // Flips on every call, subscribers included; for a non-subscriber the results run true,
        // false, true, and so on, starting from the first call.
        showInterstitial = !showInterstitial;
        if (showInterstitial && !SubscribeManager.Instance.IsSubscribed(true)) {
            return true;
        }

        return false;
    }

    public bool IsAdsShowing()
    {
        return isAdsShowing;
    }

    public void DestroyAdsLoading()
    {
        // Offers the play button only while the overlay exists and the level is ready.
        if (adsLoading && Levels.Instance.Current.game_ready)
        {
            adsLoading.GetComponent<AdsLoading>().ShowPlayButton(OnInterstitialClosed);
            isAdsShowing = false;
        }
    }

    public void ShowLoading(Action callback)
    {
        OnInterstitialClosed = callback;
        adsLoading = GameManager.Instance.DynamicLoadObject(Constants.AdsLoading);
    }

    public void ShowInterstitialAds(Action callback)
    {
        isAdsShowing = true;
        PluginManager.Instance.adsPlugin.SetGameObjectName("Global");
        PluginManager.Instance.adsPlugin.ShowAd((int)AdType.AD_INTERSTITIAL);

        OnInterstitialClosed = callback;

        state = State.Wait;
        adsLoading = GameManager.Instance.DynamicLoadObject(Constants.AdsLoading);
        // The 5-second timeout ends the flow even if the ad never reports back; InterstitialShow
        // restarts it when the ad actually appears.
        Invoke("InterstitialClosed", 5.0f);
        Native.Instance.CrashLog("InterstitialClosed");

        GameManager.Instance.SendEvent("ads_interstitial");
        Native.Instance.CrashLog("ShowInterstitialAds");
    }

    private void InterstitialShow()
    {
        // Acts only in Wait, so repeated expand messages are ignored.
        if (state == State.Wait)
        {
            state = State.Show;
            if (adsLoading && Levels.Instance.Current.game_ready)
            {
                adsLoading.GetComponent<AdsLoading>().ShowPlayButton(OnInterstitialClosed);
            }

            CancelInvoke("InterstitialClosed");
            Invoke("InterstitialClosed", 5.0f);
            Native.Instance.CrashLog("InterstitialClosed");
            AudioManager.Instance.PauseMusic();
        }
    }

    private void InterstitialClosed()
    {
        // Both the timeout and the collapse message end here; the state check lets only the first
        // one resume music and clear isAdsShowing.
        if (state < State.Close)
        {
            state = State.Close;
            if (adsLoading && Levels.Instance.Current.game_ready)
            {
                Native.Instance.CrashLog("InterstitialClosed");
                adsLoading.GetComponent<AdsLoading>().ShowPlayButton(OnInterstitialClosed);
            }
            CancelInvoke("InterstitialClosed");
            isAdsShowing = false;
            AudioManager.Instance.ResumeMusic();
        }
    }

    public void StartGame(Action callback)
    {
        // Shows the overlay with its play button right away and no ad.
        adsLoading = GameManager.Instance.DynamicLoadObject(Constants.AdsLoading);
        adsLoading.GetComponent<AdsLoading>().ShowPlayButton(callback);
    }

    [Serializable]
    class AdClass {
        public int ad_type = -1;
        public string error_msg;
    }

    public void OnAdsExpanded(string message)
    {
        // Native ad messages arrive as JSON, and only interstitial events are handled.
        var adMessage = JsonUtility.FromJson<AdClass>(message);
        var type = (AdType)adMessage.ad_type;

        // interstitial展示时：需要处理暂停游戏/暂停音效等操作
        if (AdType.AD_INTERSTITIAL == type)
        {
            InterstitialShow();
            Native.Instance.CrashLog("OnAdsLoaded");
        }
    }

    public void OnAdsCollapsed(string message)
    {
        var adMessage = JsonUtility.FromJson<AdClass>(message);
        var type = (AdType)adMessage.ad_type;

        // interstitial被关闭时：需要恢复游戏暂停/音效暂停等被暂停的操作
        if (AdType.AD_INTERSTITIAL == type)
        {
            InterstitialClosed();
            Native.Instance.CrashLog("OnAdsCollapsed");
        }
    }
}
