/*
 * Drives a booted game through Level 1 of the first theme. StartLevel loads the level, and Tap
 * sends a click at a screen point to the GamePanel. FindAll keeps tapping the scene object named
 * by the first word-list entry until the list is empty. The facts cover finding objects, wrong
 * taps, pinch zoom, the idle hint pulse, hints, the timer and its star bands, the complete panel,
 * moving on to the next level or theme, and pausing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    // Level 1 of the first theme, started as the level list's play button starts it.
    GameLevel StartLevel()
    {
        Boot();
        Blank("levels/Level 1");
        Blank("packages/kitchen");
        GameManager.Instance.LoadAssetLevelSync();
        Frames(1);
        return GameLevel.Instance;
    }

    /// <summary>
    /// Word-list entries carry the names of the scene objects they list, so a test can look up an
    /// entry's object under the level's transform by that name.
    /// </summary>
    static Transform Words
    {
        get { return GameObject.Find("/Canvas/GamePanel/GUI/ScrollView/Grid/Words").transform; }
    }

    static void Tap(Vector2 position)
    {
        Find<GamePanel>("/Canvas/GamePanel").OnPointerClick(new PointerEventData(null) { position = position });
    }

    static void FindAll(GameLevel level)
    {
        // At most 15 taps, the length of a full list. Each pass takes the current first entry, so
        // the loop ends early once the list is empty. The final 1.1 s before returning is what J10
        // relies on to find the CompletePanel.
        for (int i = 0; i < 15 && Words.childCount > 0; i++)
        {
            Tap(level.transform.Find(Words.GetChild(0).name).position);
            StandIn.Run(0.3f);
        }
        StandIn.Run(1.1f);
    }

    [Fact]
    public void J7_TappingListedObjectsFindsThemUntilTheLevelIsComplete()
    {
        GameLevel level = StartLevel();
        Frames(1);
        Assert.Equal("kitchen", AudioManager.Instance.GetComponent<AudioSource>().clip.name);
        Assert.Equal(15, Words.childCount);
        // Fifteen distinct names, so each entry maps to a single scene object.
        Assert.Equal(15, Words.Cast<Transform>().Select(w => w.name).Distinct().Count());
        string first = Words.GetChild(0).name;
        // The label shows the level's display name for the object, not the object's own name.
        Assert.Equal(Levels.Instance.Current.GetDisplayName(first), Words.GetChild(0).GetComponentInChildren<Text>().text);

        Transform found = level.transform.Find(first);
        // A tap at the object's world position counts as a find. The find effect appears at once,
        // and after 0.6 s the object is destroyed and its entry has left the list.
        Tap(found.position);
        Assert.NotNull(GameObject.Find("/Canvas/FindEffect"));
        StandIn.Run(0.6f);
        Assert.False(found);
        Assert.Equal(14, Words.childCount);
        // The remaining 14 entries are laid out again, with the new first entry at x = 108.
        Assert.Equal(108f, Words.GetChild(0).localPosition.x, 2);

        float running = GameTimer.Instance.RunningTime;
        // A point far off-screen hits no object. Three such misses bring up TapWrong and ErrorTips
        // and, checked to one decimal, add 10 s to the running time.
        for (int i = 0; i < 3; i++)
            Tap(new Vector2(-5000, -5000));
        Assert.NotNull(GameObject.Find("TapWrong"));
        Assert.NotNull(GameObject.Find("ErrorTips"));
        Assert.Equal(running + 10f, GameTimer.Instance.RunningTime, 1);

        float scale = level.transform.localScale.x;
        // Two touches 200 px apart spread to 2000 px apart over two frames. The test expects
        // exactly twice the starting scale, not the tenfold spread ratio.
        Input.touches = new[] { new Touch { position = new Vector2(900, 500), phase = TouchPhase.Began }, new Touch { position = new Vector2(1100, 500), phase = TouchPhase.Began } };
        Frames(1);
        Input.touches = new[] { new Touch { position = new Vector2(0, 500), phase = TouchPhase.Moved }, new Touch { position = new Vector2(2000, 500), phase = TouchPhase.Moved } };
        Frames(1);
        // Touches are cleared so that later frames see no pinch.
        Input.touches = new Touch[0];
        Assert.Equal(scale * 2, level.transform.localScale.x, 3);

        Transform hint = GameObject.Find("/Canvas/GamePanel/GUI/HintButton").transform;
        float idle = Time.time;
        // With no tap after the misses, the hint button pulses past a scale of 1.1 after roughly 9
        // to 10.5 s.
        RunUntil(() => hint.localScale.x > 1.1f);
        Assert.InRange(Time.time - idle, 9f, 10.5f);

        FindAll(level);
        // Finding the rest hides the game GUI and opens the CompletePanel under the GamePanel.
        Assert.False(Find<GamePanel>("/Canvas/GamePanel").gui.activeSelf);
        Assert.NotNull(Find<CompletePanel>("/Canvas/GamePanel/CompletePanel"));
    }

    [Fact]
    public void J8_TwoHintsCentreTheNextWordsObject()
    {
        GameLevel level = StartLevel();
        GamePanel panel = Find<GamePanel>("/Canvas/GamePanel");
        Text count = panel.hintButton.transform.GetChild(0).GetComponent<Text>();
        string next = Words.GetChild(0).name;

        // The first hint leaves "x1" on the counter, puts the HintEffect over the next entry's
        // object, and sends scene_hint with that object's display name.
        panel.Hint();
        Assert.Equal("x1", count.text);
        Assert.Equal((Vector2)level.transform.Find(next).position, (Vector2)GameObject.Find("/Canvas/HintEffect").transform.position);
        Assert.Contains("scene_hint scene_id=Level 1 theme_name=Kitchen hint_word=" + Levels.Instance.Current.GetDisplayName(next), Events);

        panel.Hint();
        // The second call uses up the hints. The third changes nothing and sends no event, leaving
        // an empty counter and a disabled, gray button.
        panel.Hint();
        Assert.Equal(string.Empty, count.text);
        Assert.False(panel.hintButton.enabled);
        Assert.Equal(Color.gray, panel.hintButton.GetComponent<Image>().color);
        Assert.Equal(2, Events.Count(e => e.StartsWith("scene_hint")));
    }

    [Fact]
    public void J9_TimerShowsDigitsBarAndStars()
    {
        StartLevel();
        GameTimer timer = GameTimer.Instance;
        // The timer counts only from about a second after the level starts (the layout test reads
        // about 1 s after 2 s), so 1 s plus 61.05 s gives 61 s of running time.
        StandIn.Run(1f);
        StandIn.Run(61.05f);
        // Digits read minutes then seconds, two each: 01:01. The bar drains over 240 s, so 61 s
        // leaves 1 - 61/240, about 0.75. 61 s falls in the four-star band.
        Assert.Equal(new[] { "0", "1", "0", "1" }, timer.time.Select(t => t.text));
        Assert.Equal(1f - 61f / 240f, timer.progressbar.fillAmount, 2);
        Assert.Equal(4, timer.GetStarCount());
        Assert.Equal("00:01:01", timer.GetTimeText());
    }

    /// <summary>
    /// Each band's upper bound is inclusive: 60 s still gives five stars and 210 s one, while 211 s
    /// gives none.
    /// </summary>
    [Theory]
    [InlineData(60, 5)]
    [InlineData(100, 4)]
    [InlineData(140, 3)]
    [InlineData(180, 2)]
    [InlineData(210, 1)]
    [InlineData(211, 0)]
    public void StarsFollowTheTimeBands(float seconds, int stars)
    {
        GameTimer timer = new GameObject("Timer").AddComponent<GameTimer>();
        timer.SetRunningTime(seconds);
        Assert.Equal(stars, timer.GetStarCount());
    }

    [Fact]
    public void J10_CompletePanelKeepsBestStarsShowsThemAndGoesOn()
    {
        GameLevel level = StartLevel();
        // A stored three is below the five this fast run earns, so the higher count replaces it,
        // and the theme's unlockLevel moves to 1.
        Levels.Instance.data[0].star_count = 3;
        FindAll(level);
        CompletePanel complete = Find<CompletePanel>("/Canvas/GamePanel/CompletePanel");
        Assert.Equal(5, Levels.Instance.data[0].star_count);
        Assert.Equal(1, Packages.Instance.Current.unlockLevel);
        Assert.StartsWith("00:00:", complete.timeText.text);

        // Home does not close the panel at once. After 1.5 s every big star is fully shown and
        // every pad star is destroyed, and a StarRay then appears on one of them.
        complete.Home();
        Assert.True(complete);
        StandIn.Run(1.5f);
        Assert.All(complete.bigStars, star => Assert.True(star.activeSelf && star.transform.localScale.x == 1f && star.GetComponent<Image>().color.a == 1f));
        Assert.All(complete.padStars, pad => Assert.False(pad));
        RunUntil(() => complete.bigStars.Any(star => star.transform.Find("StarRay")));

        Blank("levels/Level 2");
        // Level 2 is marked game_ready so that Next goes to it. Next then shows AdsLoading, and
        // its Play loads the L02 level object.
        Levels.Instance.data[1].game_ready = true;
        complete.Next();
        Assert.Equal("Level 2", Levels.Instance.Current.name);
        RunUntil(() => Find<AdsLoading>("/Canvas/AdsLoading") && Find<AdsLoading>("/Canvas/AdsLoading").playButton.activeSelf);
        Find<AdsLoading>("/Canvas/AdsLoading").Play();
        Frames(1);
        Assert.Equal("L02", GameLevel.Instance.name);
        Assert.Contains("scene_start scene_id=Level 2 theme_name=Kitchen", Events);
    }

    [Theory]
    [InlineData(true, "Level 4")]
    [InlineData(false, null)]
    public void NextAfterAThemesLastLevelGoesToTheNextTheme(bool subscribed, string next)
    {
        // The native receipt answer decides whether the last level of a theme leads on. When
        // subscribed, Level 3 of the kitchen leads to Level 4 in the garden; otherwise
        // SetNextLevel returns false and Level 3 and the kitchen stay current.
        AndroidJavaObject.answers["vaildateLocalReceipt"] = subscribed;
        GameLevel level = StartLevel();
        Levels.Instance.Current = Packages.Instance.data[0].levels[2];
        Assert.Equal(next != null, level.SetNextLevel());
        Assert.Equal(next ?? "Level 3", Levels.Instance.Current.name);
        Assert.Equal(next != null ? "garden" : "kitchen", Packages.Instance.Current.name);
    }

    [Fact]
    public void J11_PauseShowsTheAdAndQuitsToTheLevelList()
    {
        StartLevel();
        Frames(2);
        GamePanel game = Find<GamePanel>("/Canvas/GamePanel");
        // Pause opens the PausePanel, asks once for the rectangle ad, sends ads_rectangle and sets
        // GameManager.Pause. Continue destroys the panel and clears the flag a frame later.
        game.Pause();
        PausePanel pause = Find<PausePanel>("/Canvas/PausePanel");
        Assert.Equal(1, Logged("showRect"));
        Assert.Contains("ads_rectangle", Events);
        Assert.True(GameManager.Instance.Pause);
        pause.Continue();
        Frames(1);
        Assert.False(pause);
        Assert.False(GameManager.Instance.Pause);

        game.Pause();
        // Quit destroys the GamePanel, brings back the LevelPanel, opens the RateUsPanel and sends
        // scene_quit.
        Find<PausePanel>("/Canvas/PausePanel").Quit();
        Frames(1);
        Assert.False(game);
        Assert.NotNull(Find<LevelPanel>("/Canvas/LevelPanel"));
        Assert.NotNull(Find<RateUsPanel>("/Canvas/RateUsPanel"));
        Assert.Contains("scene_quit scene_id=Level 1 theme_name=Kitchen", Events);
    }
}
