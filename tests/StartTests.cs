/*
 * Covers startup: making the scene, choosing a layout from the screen size, the loading panel, and
 * the content update fetched from a served storage folder. Storage builds that folder from the
 * repo's stub data with chosen versions. The update tests check that newer data merges with kept
 * progress, while a forced version, a failed download or data of another version leave App at
 * version 1.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void J1_PlayerMakesTheSceneAndAsksForTheLoadingScreen()
    {
        // With the persistent folder removed, MakeScene recreates it along with its levels folder.
        Directory.Delete(persistent, true);
        MakeScene();
        Assert.True(Directory.Exists(Path.Combine(persistent, "levels")));
        Frames(2);
        // The default screen counts as a phone but not as an iPhone X.
        Assert.True(GameManager.Instance.IsPhone);
        Assert.False(GameManager.Instance.IsIPhoneX);
        Assert.NotNull(Find<LoadingPanel>("/Canvas/LoadingPanel"));

        // Lost reachability is noticed within one frame: netAvailable turns false and a No
        // Internet dialog opens.
        Application.internetReachability = NetworkReachability.NotReachable;
        Frames(1);
        Assert.False(PluginManager.netAvailable);
        Assert.Equal("No Internet", Find<Dialog>("/Canvas/Dialog").title.text);
    }

    [Theory]
    [InlineData(2048, 1536, false, false, 2048f, 1536f)]
    [InlineData(2436, 1125, true, true, 2436f, 1125f)]
    public void LayoutIsPickedFromTheScreenAndALevelStartsInIt(int width, int height, bool phone, bool iPhoneX, float designWidth, float designHeight)
    {
        Screen.width = width;
        Screen.height = height;
        Boot();
        Assert.Equal(phone, GameManager.Instance.IsPhone);
        Assert.Equal(iPhoneX, GameManager.Instance.IsIPhoneX);
        Assert.Equal(new Vector2(designWidth, designHeight), GameObject.Find("/Canvas").GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(designWidth, Constants.designWidth);

        Blank("levels/Level 1");
        GameManager.Instance.LoadAssetLevelSync();
        Frames(1);
        // The iPhone X layout uses GamePanelX in place of GamePanel.
        string screen = iPhoneX ? "/Canvas/GamePanelX" : "/Canvas/GamePanel";
        Assert.Equal(15, GameObject.Find(screen + "/GUI/ScrollView/Grid/Words").transform.childCount);
        StandIn.Run(2f);
        // After 2 s the timer reads about 1 s, so counting starts roughly a second after the level
        // loads.
        Assert.InRange(GameTimer.Instance.RunningTime, 0.5f, 1.5f);
    }

    [Fact]
    public void J2_LoadingScreenFillsThenOffersPlay()
    {
        Boot(Serve());
        LoadingPanel loading = Find<LoadingPanel>("/Canvas/LoadingPanel");
        // After 48 frames the bar is about half full and Play is still hidden. The bar reaches 1
        // and Play appears once the first theme's thumbnail is ready.
        Frames(48);
        Assert.InRange(loading._loadingBar.fillAmount, 0.4f, 0.6f);
        Assert.False(loading.playButton.activeSelf);

        Package kitchen = Packages.Instance.data[0];
        RunUntil(() => kitchen.thumb_ready && loading.playButton.activeSelf);
        Frames(10);
        // The loaded thumbnail is held in the package's private sprite field.
        Assert.NotNull(typeof(Package).GetField("sprite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kitchen));
        Assert.Equal(1f, loading._loadingBar.fillAmount);
        Assert.False(loading.progress.activeSelf);
        AudioSource music = GameObject.Find("AudioObject").GetComponents<AudioSource>()[0];
        Assert.Equal("menu", music.clip.name);
        Assert.True(music.isPlaying);

        // Terms and Policy each open their page once, as seen in the log. ToMenuPanel then
        // destroys the loading panel and opens the ThemePanel.
        loading.Terms();
        loading.Policy();
        Assert.Equal(1, Logged("https://www.gamestudio.example/terms-of-service"));
        Assert.Equal(1, Logged("https://www.gamestudio.example/privacy-policy"));
        loading.ToMenuPanel();
        Frames(1);
        Assert.False(loading);
        Assert.NotNull(Find<ThemePanel>("/Canvas/ThemePanel"));
    }

    // The storage folder that UpdateManager reads: app.json, package.json and level.json.
    string Storage(int appVersion, int forceVersion, int dataVersion)
    {
        string folder = Path.Combine(persistent, "storage");
        // The update requests this folder's files by name, as AFailedDownloadEndsTheUpdate sees in
        // the log.
        string data = Path.Combine(folder, "hidd", "data", "BIGB5001");
        Directory.CreateDirectory(data);
        foreach (string file in new[] { "package.json", "level.json" })
            File.WriteAllText(Path.Combine(data, file), File.ReadAllText(Path.Combine(repo, "stubs", "storage", "hidd", "data", "BIGB5001", file)).Replace("\"version\": 2", "\"version\": " + dataVersion));
        File.WriteAllText(Path.Combine(data, "app.json"), "{\"version\":" + appVersion + ",\"force_update_version\":" + forceVersion + ",\"particle\":0}");
        return folder;
    }

    [Fact]
    public void J3_ContentUpdateMergesNewerDataAndKeepsProgress()
    {
        // Progress is shipped in the bundled files first: four stars on the first level and
        // unlockLevel 1 on the first theme.
        Ship<Levels>("level.json", l => l.data[0].star_count = 4);
        Ship<Packages>("package.json", p => p.data[0].unlockLevel = 1);
        MakeScene(Serve());
        // The update is treated as done once App reaches version 2.
        RunUntil(() => App.Instance.version == 2);

        // The update adds the attic theme, flagged new, with Levels 7 and 8. Shipped progress
        // survives both in memory and in the saved package.json and level.json.
        Assert.Equal(new[] { "kitchen", "garden", "attic" }, Packages.Instance.data.Select(p => p.name));
        Assert.Equal(1, Packages.Instance.data[0].unlockLevel);
        Assert.Equal(4, Levels.Instance.data[0].star_count);
        Assert.True(Packages.Instance.data[2].isNew);
        Assert.Equal(new[] { "Level 7", "Level 8" }, Packages.Instance.data[2].levels.Select(l => l.name));
        Packages saved = JsonUtility.FromJson<Packages>(File.ReadAllText(Path.Combine(persistent, "data", "package.json")));
        Assert.Equal(2, saved.version);
        Assert.Equal(1, saved.data[0].unlockLevel);
        Assert.Equal(8, JsonUtility.FromJson<Levels>(File.ReadAllText(Path.Combine(persistent, "data", "level.json"))).data.Count);
        Assert.Contains("\"version\":2", File.ReadAllText(Path.Combine(persistent, "data", "app.json")));
    }

    [Fact]
    public void NewLevelsStayFlaggedOnlyInThemesThatAreNotNew()
    {
        // The first theme is shipped as not new.
        Ship<Packages>("package.json", p => p.data[0].isNew = false);
        MakeScene();
        Levels newer = JsonUtility.FromJson<Levels>(File.ReadAllText(Path.Combine(repo, "StreamingAssets", "data", "level.json")));
        newer.data.Add(new Level { name = "Level 9", packages = new[] { 1 }, words_data = newer.data[0].words_data });
        newer.data.Add(new Level { name = "Level 10", packages = new[] { 2 }, words_data = newer.data[0].words_data });
        Levels.Instance.Update(newer);
        // PackUpLevels groups levels into themes by their packages numbers, counted from 1. Level
        // 9 joins the first theme and is flagged new; Level 10 ends up in the second theme and is
        // not.
        Packages.Instance.PackUpLevels();
        Assert.True(Packages.Instance.data[0].levels.Last().isNew);
        Assert.Equal("Level 9", Packages.Instance.data[0].levels.Last().name);
        Assert.False(Packages.Instance.data[1].levels.Last().isNew);
        // The prefab name is "l" followed by the level number padded to two digits.
        Assert.Equal("l09", Packages.Instance.data[0].levels.Last().PrefabName());
    }

    [Fact]
    public void ForcedUpdateVersionStopsTheUpdate()
    {
        // The served app.json asks for forced version 2 while the current version is 1.
        MakeScene(Serve(Storage(2, 2, 2)));
        // After that log line and 30 more frames, nothing has been written to tmp and the version
        // is still 1.
        RunUntil(() => Logged("需要强制更新") > 0);
        Frames(30);
        Assert.False(File.Exists(Path.Combine(persistent, "tmp", "package.json")));
        Assert.Equal(1, App.Instance.version);
    }

    [Fact]
    public void AFailedDownloadEndsTheUpdate()
    {
        string folder = Storage(2, 1, 2);
        // With level.json absent, the request for it is logged once, after which updating is false
        // and the version stays 1.
        File.Delete(Path.Combine(folder, "hidd", "data", "BIGB5001", "level.json"));
        MakeScene(Serve(folder));
        RunUntil(() => Logged("BIGB5001%2Flevel.json") == 1);
        Frames(1);
        Assert.False((bool)typeof(UpdateManager).GetField("updating", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UpdateManager.Instance));
        Assert.Equal(1, App.Instance.version);
    }

    [Fact]
    public void DataOfAnotherVersionIsTriedThreeTimes()
    {
        // With app version 2 and data version 1, level.json is fetched three times and no more
        // after 2 s. The update is dropped, leaving two themes.
        MakeScene(Serve(Storage(2, 1, 1)));
        RunUntil(() => Logged("File downloaded: level.json") == 3);
        StandIn.Run(2f);
        Assert.Equal(3, Logged("File downloaded: level.json"));
        Assert.Equal(1, App.Instance.version);
        Assert.Equal(2, Packages.Instance.data.Count);
    }
}
