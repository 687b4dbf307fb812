using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static T Open<T>(string name) where T : Component
    {
        // DynamicLoadObject creates the screen by name. One frame runs before the component is
        // handed back.
        T screen = GameManager.Instance.DynamicLoadObject(name).GetComponent<T>();
        Frames(1);
        return screen;
    }

    [Fact]
    public void J5_ThemePickerShowsThemesAndOpensThem()
    {
        Ship<Packages>("package.json", p => { p.data[0].thumb_ready = true; p.data[0].isNew = false; });
        Ship<Levels>("level.json", l => l.data[0].star_count = 4);
        Blank("packages/kitchen.jpg");
        // A first_launch of 0 marks a later launch, which is what makes the news blast show once
        // below.
        PlayerPrefs.SetInt("first_launch", 0);
        Boot();
        ThemePanel panel = Open<ThemePanel>("ThemePanel");
        // In this pager the cards at children 2 and 3 hold Kitchen and Garden.
        ThemeItem kitchen = panel.themePage.content.GetChild(2).GetComponent<ThemeItem>();
        ThemeItem garden = panel.themePage.content.GetChild(3).GetComponent<ThemeItem>();
        Assert.Equal("Kitchen", kitchen.themeNameText.text);
        // Kitchen's stars over its levels out of 15. With level 0 at 4 this reads "4 / 15". After
        // level 1 is set to 5 below it reads 4 + 5 = "9 / 15".
        Assert.Equal("4 / 15", kitchen.starCountText.text);
        Assert.False(kitchen.lockIcon.activeSelf || kitchen.newFlag.activeSelf);
        Assert.NotEqual("choosetheme_pic_loading@3x", kitchen.themeBG.sprite.name);
        Assert.Equal("Garden", garden.themeNameText.text);
        Assert.True(garden.lockIcon.activeSelf && garden.newFlag.activeSelf);
        // Garden's cover was never shipped, and Boot points storage at port 9, where nothing
        // answers. So Garden keeps the loading picture and shows as locked and new.
        Assert.Equal("choosetheme_pic_loading@3x", garden.themeBG.sprite.name);
        Assert.Equal(1, Logged("showNewsBlast"));

        Levels.Instance.data[1].star_count = 5;
        Messenger.DispatchEvent("PackageRender");
        Assert.Equal("9 / 15", kitchen.starCountText.text);

        // The pager reuses a card that showed Kitchen for Garden, whose cover comes in later.
        ThemeItem reused = panel.themePage.content.GetChild(4).GetComponent<ThemeItem>();
        reused.Render(1);
        Assert.Equal("choosetheme_pic_loading@3x", reused.themeBG.sprite.name);
        // The start's own Garden downloads fail first, since a failed download deletes its file.
        RunUntil(() => Logged("hidd%2Fpackages%2Fgarden") == 2);
        Blank("packages/garden.jpg");
        Packages.Instance.data[1].thumb_ready = true;
        // Once the cover exists and Garden is marked ready, PackageReady makes the reused card
        // swap in the real cover within a frame.
        Messenger.DispatchEvent("PackageReady");
        Frames(1);
        Assert.NotEqual("choosetheme_pic_loading@3x", reused.themeBG.sprite.name);

        garden.OnClickPackage();
        // Garden is locked, so tapping it opens the subscription offer and records its trigger.
        // Settings and Firebase then open their own panels.
        Assert.NotNull(Find<SubscribePanel>("/Canvas/SubscribePanel"));
        Assert.Contains("subscription_popup trigger=Garden", Events);
        panel.Setting();
        Assert.NotNull(Find<SettingPanel>("/Canvas/SettingPanel"));
        panel.Firebase();
        Assert.NotNull(Find<FirebasePanel>("/Canvas/FirebasePanel"));

        kitchen.OnClickPackage();
        // Kitchen is unlocked, so tapping it replaces the theme panel with the level list. The
        // destroyed panel compares false under Unity's object check.
        Assert.False(panel);
        Assert.NotNull(Find<LevelPanel>("/Canvas/LevelPanel"));
    }

    [Fact]
    public void FirstLaunchShowsNoNewsBlast()
    {
        Boot();
        Open<ThemePanel>("ThemePanel");
        Assert.Equal(0, Logged("showNewsBlast"));
        // Without a shipped first_launch the blast is skipped, and first_launch is then stored as
        // 0, the value J5 ships to get the blast.
        Assert.Equal(0, PlayerPrefs.GetInt("first_launch", 1));
    }

    /// <summary>
    /// Each LevelItem shows two levels, Top and Bottom. index / 2 picks the item and index % 2 the
    /// slot; for example, index 3 is item 1, Bottom. The click goes through the panel at that
    /// slot's position.
    /// </summary>
    static void TapLevel(LevelPanel panel, int index)
    {
        LevelItem item = panel.scrollView.GetComponentsInChildren<LevelItem>()[index / 2];
        panel.OnPointerClick(new PointerEventData(null) { position = item.transform.Find(index % 2 == 0 ? "Top" : "Bottom").position });
    }

    static void PressPlay()
    {
        // Waits for the loading screen to exist and show its play button, then presses Play and
        // runs one frame.
        RunUntil(() => Find<AdsLoading>("/Canvas/AdsLoading") && Find<AdsLoading>("/Canvas/AdsLoading").playButton.activeSelf);
        Find<AdsLoading>("/Canvas/AdsLoading").Play();
        Frames(1);
    }

    [Fact]
    public void J6_LevelListShowsLevelsAndStartsAnUnlockedOne()
    {
        Ship<Packages>("package.json", p => p.data[0].isNew = false);
        // Level 1 is downloaded and has 3 stars, and Level 3 is new. The two blank files stand in
        // for its thumbnail and game file.
        Ship<Levels>("level.json", l => { l.data[0].thumb_ready = l.data[0].game_ready = l.data[2].isNew = true; l.data[0].star_count = 3; });
        Blank("levels/Level 1.jpg");
        Blank("levels/Level 1");
        Boot();
        LevelPanel panel = Open<LevelPanel>("LevelPanel");
        LevelItem[] items = panel.scrollView.GetComponentsInChildren<LevelItem>();
        Assert.Equal(2, items.Length);
        Assert.Equal("Kitchen", panel.title.text);
        // Three of five stars are filled, read from the sprite names: 1, 1, 1, 0, 0.
        Assert.Equal(new[] { 1, 1, 1, 0, 0 }, items[0].stars1.Select(s => s.sprite.name == "choosescene_star@3x" ? 1 : 0));
        Assert.Null(items[0].images[0].material);
        // Level 2 (item 0, second image) and Level 3 (item 1, first image) still show the
        // placeholder mask because their thumbnails are not ready.
        Assert.Equal("choosescene_pic_msk2@3x", items[0].images[1].sprite.name);
        Assert.Equal("choosescene_pic_msk2@3x", items[1].images[0].sprite.name);
        Assert.True(items[1].newLevels[0].activeSelf);
        // The second slot of item 1 is hidden.
        Assert.False(items[1].displays[1].activeSelf);

        Blank("levels/Level 2.jpg");
        Blank("levels/Level 3.jpg");
        Levels.Instance.data[1].thumb_ready = Levels.Instance.data[2].thumb_ready = true;
        Messenger.DispatchEvent("ThumbReady");
        Frames(1);
        // Refreshing on ThumbReady must log no ArgumentOutOfRangeException. Locked Level 2 then
        // gets the UIGrayScale material and its real thumbnail, and its star row stays hidden.
        Assert.Equal(0, Logged("ArgumentOutOfRangeException"));
        Assert.Equal("UIGrayScale", items[0].images[1].material.name);
        Assert.NotEqual("choosescene_pic_msk2@3x", items[0].images[1].sprite.name);
        Assert.NotEqual("choosescene_pic_msk2@3x", items[1].images[0].sprite.name);
        Assert.False(items[0].stars2[0].transform.parent.gameObject.activeSelf);

        TapLevel(panel, 1);
        TapLevel(panel, 3);
        Frames(2);
        // Tapping locked Level 2 (index 1) and the hidden slot (index 3) opens no loading screen.
        Assert.Null(Find<AdsLoading>("/Canvas/AdsLoading"));

        // The scroll view reuses the first item once Level 2 is unlocked: its stars come back.
        Packages.Instance.Current.unlockLevel = 1;
        items[0].Reload(panel.scrollView, 0);
        Assert.True(items[0].stars2[0].transform.parent.gameObject.activeSelf);
        TapLevel(panel, 0);
        PressPlay();
        Assert.False(panel);
        // Level 1 starts after Play, and the level object is named "l01".
        Assert.Equal("l01", GameLevel.Instance.name);
    }

    [Fact]
    public void AnUnreadyLevelDownloadsWithProgressThenStarts()
    {
        Boot(Serve());
        Find<UpdateManager>("/Global").enabled = false;
        LevelPanel panel = Open<LevelPanel>("LevelPanel");
        TapLevel(panel, 0);
        AdsLoading loading = Find<AdsLoading>("/Canvas/AdsLoading");
        // Level 1 is not downloaded, so the tap shows the progress bar. A Downloading message sets
        // the fill directly, then the real download drives it to 1.
        Assert.True(loading.progress.activeSelf);
        Messenger.DispatchEvent<float>("Downloading", 0.5f);
        Assert.Equal(0.5f, loading.progressBar.fillAmount);
        RunUntil(() => loading.progressBar.fillAmount == 1f);
        PressPlay();
        Assert.True(Levels.Instance.data[0].game_ready);
        Assert.Equal("l01", GameLevel.Instance.name);
    }

    [Fact]
    public void NoInternetStopsTheLevelListWithADialog()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Boot();
        LevelPanel panel = Open<LevelPanel>("LevelPanel");
        // Without internet the level list opens a "No Internet" dialog. Once it is destroyed,
        // tapping a level brings it back instead of the loading screen.
        Assert.Equal("No Internet", Find<Dialog>("/Canvas/Dialog").title.text);
        UnityEngine.Object.DestroyImmediate(GameObject.Find("/Canvas/Dialog"));
        TapLevel(panel, 0);
        Assert.Null(Find<AdsLoading>("/Canvas/AdsLoading"));
        Assert.NotNull(Find<Dialog>("/Canvas/Dialog"));

        panel.Setting();
        Assert.NotNull(Find<SettingPanel>("/Canvas/SettingPanel"));
        panel.Back();
        Frames(1);
        // Back closes the level list after a frame and reopens the theme picker.
        Assert.False(panel);
        Assert.NotNull(Find<ThemePanel>("/Canvas/ThemePanel"));
    }

    [Fact]
    public void J12_SettingsSwitchSoundContactRateAndReset()
    {
        // A pad, where the settings screen is scaled up.
        Screen.width = 2048;
        Screen.height = 1536;
        Ship<Levels>("level.json", l => l.data[0].star_count = 4);
        Boot();
        ThemePanel themes = Open<ThemePanel>("ThemePanel");
        SettingPanel panel = Open<SettingPanel>("SettingPanel");
        SwitchBlock block = panel.GetComponentInChildren<SwitchBlock>();
        Assert.Equal(33f, panel.toggle.transform.localPosition.x);

        block.OnPointerClick(new PointerEventData(null));
        StandIn.Run(0.3f);
        Assert.Equal(0f, PlayerPrefs.GetFloat("MusicVolume", 1f));
        Assert.Equal(0f, PlayerPrefs.GetFloat("SoundVolume", 1f));
        Assert.Equal(-33f, panel.toggle.transform.localPosition.x);
        Assert.Equal("sound_slider_bg_off@3x", panel.toggleBG.sprite.name);

        block.OnInitializePotentialDrag(new PointerEventData(null) { position = new Vector2(0, 0) });
        block.OnBeginDrag(new PointerEventData(null) { position = new Vector2(30, 0) });
        block.OnDrag(new PointerEventData(null) { position = new Vector2(50, 0) });
        block.OnEndDrag(new PointerEventData(null) { position = new Vector2(70, 0) });
        // A rightward drag from 0 through 30 and 50 to 70 turns the sound back on.
        Assert.Equal(1f, PlayerPrefs.GetFloat("MusicVolume", 0f));

        panel.ContactUs();
        panel.RateUs();
        // Contact and Rate each log their native call exactly once.
        Assert.Equal(1, Logged("feedback"));
        Assert.Equal(1, Logged("rating"));

        panel.ResetGame();
        Dialog dialog = Find<Dialog>("/Canvas/Dialog");
        Assert.Equal("Yes", dialog.left.transform.GetChild(0).GetComponent<Text>().text);
        // The left button is Yes. Invoking it resets level 1's 4 stars to 0, the Kitchen card's
        // count drops to "0 / 15", and the confirmation event is recorded.
        dialog.left.onClick.Invoke();
        Assert.Equal(0, Levels.Instance.data[0].star_count);
        Assert.Equal("0 / 15", themes.themePage.content.GetChild(2).GetComponent<ThemeItem>().starCountText.text);
        Assert.Contains("settings_reset_confirm", Events);
    }

    [Fact]
    public void J13_SubscriptionOfferAndBillingMessages()
    {
        Boot();
        SubscribeManager billing = SubscribeManager.Instance;
        Assert.False(billing.IsSubscribed());
        SubscribePanel panel = Open<SubscribePanel>("SubscribePanel");
        panel.Subscribe();
        panel.Member();
        StandIn.Run(1f);
        // Subscribe and Member only reach the native billing calls. The player stays unsubscribed
        // until a message comes back through OnSubscribe.
        Assert.Equal(1, Logged("Call subscribe(0)"));
        Assert.Equal(1, Logged("Call restore"));
        Assert.False(billing.IsSubscribed());

        billing.OnSubscribe("subscribe successd");
        Frames(1);
        Assert.True(billing.IsSubscribed());
        Assert.True(Packages.Instance.data.All(p => p.used && !p.IsLocked()));
        Assert.Equal(1, Logged("RemoveAd"));
        // A successful subscription unlocks and marks every theme used, removes ads and closes the
        // offer after one frame.
        Assert.False(panel);
    }

    [Theory]
    [InlineData("restore successd", false, true, "Restore successful")]
    [InlineData("restore error", true, false, "No active subscription.")]
    [InlineData("no subscribed", true, false, null)]
    [InlineData("Purchasing", false, false, "Another Trading is already ongoing, wait a moment please.")]
    [InlineData("item unavailable", false, false, "item unavailable")]
    public void BillingMessagesSetTheSubscriptionAndTellThePlayer(string message, bool before, bool subscribed, string dialog)
    {
        // The answer to the stubbed receipt check decides whether the player starts subscribed.
        // Rows: a restore success subscribes; a restore error or "no subscribed" clears an
        // existing subscription, the latter with no dialog; a purchase in progress or an
        // unavailable item leaves the player unsubscribed.
        AndroidJavaObject.answers["vaildateLocalReceipt"] = before;
        Boot();
        SubscribeManager.Instance.OnSubscribe(message);
        Assert.Equal(subscribed, SubscribeManager.Instance.IsSubscribed());
        // With no dialog, Find returns a plain null, so the ?. yields null to compare with the
        // row.
        Assert.Equal(dialog, Find<Dialog>("/Canvas/Dialog")?.message.text);
    }

    [Fact]
    public void SubscribingWithoutInternetShowsTheDialog()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        Boot();
        SubscribeManager.Instance.Subscribe(0);
        SubscribeManager.Instance.Restore();
        // Without internet neither billing call is made, and the No Internet dialog shows instead.
        Assert.Equal(0, Logged("Call subscribe") + Logged("Call restore"));
        Assert.Equal("No Internet", Find<Dialog>("/Canvas/Dialog").title.text);
    }

    [Fact]
    public void J14_RateUsOnTheFirstQuitThenTheNotificationPrompt()
    {
        Boot();
        PopupManager.Instance.ShowRateUs("quit");
        Assert.Contains("rateus_popup trigger=quit", Events);
        Find<RateUsPanel>("/Canvas/RateUsPanel").MaybeLater();
        // The first quit asks for a rating. Maybe later sets maybe_later_rate, so the second quit
        // shows the notification prompt about 1.1 s later, and Not now records the refusal.
        Assert.Equal(1, PlayerPrefs.GetInt("maybe_later_rate"));

        PopupManager.Instance.ShowRateUs("quit");
        StandIn.Run(1.1f);
        Find<NotificationPanel>("/Canvas/NotificationPanel").NotNow();
        Assert.Equal(1, PlayerPrefs.GetInt("notification_flag"));
        Assert.Contains("notification_popup_selection selection=no", Events);
    }

    [Theory]
    [InlineData(0.5, false, 6.0, false)]
    [InlineData(1.5, true, 8.0, true)]
    public void PromptsComeBackADayAfterMaybeLaterAndAWeekAfterNotNow(double rateDays, bool rate, double notificationDays, bool notification)
    {
        string format = "yyyy-MM-dd HH:mm:ss";
        PlayerPrefs.SetInt("maybe_later_rate", 1);
        // Timestamps are stored as local "yyyy-MM-dd HH:mm:ss". The rows bracket one day (0.5 and
        // 1.5) for the rate prompt and one week (6 and 8) for the notification prompt.
        PlayerPrefs.SetString("maybe_time_rate", DateTime.Now.AddDays(-rateDays).ToString(format));
        PlayerPrefs.SetInt("notification_flag", 1);
        PlayerPrefs.SetString("maybe_time", DateTime.Now.AddDays(-notificationDays).ToString(format));
        Boot();
        PopupManager.Instance.ShowRateUs("quit");
        Assert.Equal(rate, Find<RateUsPanel>("/Canvas/RateUsPanel") != null);
        PopupManager.Instance.ShowRateUs("quit");
        StandIn.Run(1.1f);
        Assert.Equal(notification, Find<NotificationPanel>("/Canvas/NotificationPanel") != null);
    }

    [Fact]
    public void J15_EverySecondStartShowsAnInterstitialThenThePlayButton()
    {
        Boot();
        PopupManager popups = PopupManager.Instance;
        // Successive checks alternate true, false, true, so every second start shows an ad.
        Assert.Equal(new[] { true, false, true }, new[] { popups.CheckNeedShowAds(), popups.CheckNeedShowAds(), popups.CheckNeedShowAds() });
        Levels.Instance.Current.game_ready = true;
        bool started = false;
        popups.ShowInterstitialAds(() => started = true);
        Assert.Contains("ads_interstitial", Events);
        Assert.True(popups.IsAdsShowing());
        Frames(3);
        // The ad counts as showing at once and as finished after three frames. Play then runs the
        // callback handed to ShowInterstitialAds.
        Assert.False(popups.IsAdsShowing());
        Find<AdsLoading>("/Canvas/AdsLoading").Play();
        Assert.True(started);
    }

    [Fact]
    public void AnInterstitialThatNeverAnswersGivesWayAfterFiveSeconds()
    {
        Boot();
        GameObject.Find("Global").name = "Elsewhere";
        Levels.Instance.Current.game_ready = true;
        PopupManager.Instance.ShowInterstitialAds(null);
        StandIn.Run(4.9f);
        // With Global renamed to Elsewhere no answer comes back, so the play button waits for the
        // five-second fallback: hidden at 4.9 s, shown by 5.1 s.
        Assert.False(Find<AdsLoading>("/Canvas/AdsLoading").playButton.activeSelf);
        StandIn.Run(0.2f);
        Assert.True(Find<AdsLoading>("/Canvas/AdsLoading").playButton.activeSelf);
    }

    [Fact]
    public void SubscribersSeeNoInterstitial()
    {
        AndroidJavaObject.answers["vaildateLocalReceipt"] = true;
        Boot();
        Assert.False(PopupManager.Instance.CheckNeedShowAds());
        // A valid receipt at boot turns the alternation off: both checks are false.
        Assert.False(PopupManager.Instance.CheckNeedShowAds());
    }

    [Fact]
    public void J16_DialogsAskAndAnswerWithTheButtonsName()
    {
        Boot();
        string answer = null;
        DialogManager.Instance.Show("Reset Game", "Sure?", name => answer = name);
        Dialog dialog = Find<Dialog>("/Canvas/Dialog");
        Assert.Equal("Sure?", dialog.message.text);
        Assert.True(dialog.right.gameObject.activeSelf);
        dialog.right.onClick.Invoke();
        Assert.Equal("cancel", answer);
        Frames(1);
        // The right button answers "cancel" and the dialog is gone a frame later.
        Assert.False(dialog);

        DialogManager.Instance.Show("No Internet", "Please check your internet connection.", null);
        dialog = Find<Dialog>("/Canvas/Dialog");
        // The No Internet dialog has a single OK button on the left, its own background and its
        // own analytics event.
        Assert.Equal("OK", dialog.left.transform.GetChild(0).GetComponent<Text>().text);
        Assert.False(dialog.right.gameObject.activeSelf);
        Assert.Equal("nointernet_popup_bg@3x", dialog.background.GetComponent<Image>().sprite.name);
        Assert.Contains("popup_no_internet", Events);
    }
}
