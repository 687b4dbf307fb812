/*
 * Checks the shared services after boot: AudioManager's music and sound sources, GameManager's
 * event text and the panel that lists it, Cache's sprite sizing and bundle bookkeeping, CSVParse,
 * and the snow that app.json's particle value turns on. Cache's private reses and abs fields are
 * read by reflection, so renaming them breaks J19.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void J17_AudioPlaysMenuThemeMusicAndSoundsWithKeptVolumes()
    {
        Boot();
        AudioManager audio = AudioManager.Instance;
        // The first AudioSource plays music and the second plays sounds.
        AudioSource[] sources = audio.GetComponents<AudioSource>();
        audio.PlayMainMusic(true);
        Assert.Equal("menu", sources[0].clip.name);

        Blank("packages/kitchen");
        audio.PlayMusic();
        Frames(1);
        Assert.Equal("kitchen", sources[0].clip.name);
        Assert.True(sources[0].isPlaying);
        // Theme music fades in: it is part-way up after 1.5 s and at full volume 2 s later.
        StandIn.Run(1.5f);
        Assert.InRange(sources[0].volume, 0.3f, 0.7f);
        StandIn.Run(2f);
        Assert.Equal(1f, sources[0].volume);

        audio.PlaySound("hint");
        Assert.Equal("hint", sources[1].clip.name);
        Assert.True(sources[1].isPlaying);

        audio.SetMusicVolume(0.5f);
        // Pausing mutes the music to 0 without losing the set level. Resuming restores 0.5, which
        // is also kept in PlayerPrefs under MusicVolume.
        audio.PauseMusic();
        Assert.Equal(0f, sources[0].volume);
        audio.ResumeMusic();
        Assert.Equal(0.5f, sources[0].volume);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
    }

    [Fact]
    public void J18_EventsGoToTheNativeSideAndTheEventsPanelNewestFirst()
    {
        Boot();
        GameManager.Instance.SendEvent("settings_view");
        GameManager.Instance.SendEvent("rateus_popup", "trigger", "quit");
        // Each event becomes its name followed by key=value pairs in key order. Number values come
        // as a separate array, placed after the string values. Only the call with numbers is
        // logged as sendEventsWithNumbers.
        GameManager.Instance.SendEvent("scene_start", new[] { "scene_id", "theme_name" }, new[] { "Level 1", "Kitchen" });
        GameManager.Instance.SendEvent("scene_complete", new[] { "scene_id", "theme_name", "complete_time", "stars" }, new[] { "Level 2", "Kitchen" }, new[] { 42, 5 });
        Assert.Equal(new[] { "settings_view", "rateus_popup trigger=quit", "scene_start scene_id=Level 1 theme_name=Kitchen",
            "scene_complete scene_id=Level 2 theme_name=Kitchen complete_time=42 stars=5" }, Events);
        Assert.Equal(1, Logged("sendEventsWithNumbers"));

        GameObject panel = GameManager.Instance.DynamicLoadObject("FirebasePanel");
        Frames(1);
        // The FirebasePanel lists the same events newest first, one TextItem each, and Back
        // destroys it a frame later.
        Assert.Equal(Events.AsEnumerable().Reverse(), panel.GetComponentsInChildren<TextItem>().Select(t => t.GetComponent<Text>().text));
        panel.GetComponent<FirebasePanel>().Back();
        Frames(1);
        Assert.False(panel);
    }

    [Fact]
    public void J19_CacheSizesSpritesByFolderAndUnloadsLevelsOnThemeChange()
    {
        Boot();
        Cache cache = Cache.Instance;
        // A blank image takes the size of its folder: 1290 x 762 under packages and 483 x 356
        // under levels. A missing file yields null.
        Assert.Equal(new Vector2(1290, 762), cache.GetSprite(Blank("packages/kitchen.jpg")).rect.size);
        Assert.Equal(new Vector2(483, 356), cache.GetSprite(Blank("levels/Level 1.jpg")).rect.size);
        Assert.Null(cache.GetSprite(Path.Combine(persistent, "levels", "missing.jpg")));

        string theme = Blank("packages/theme_icons");
        string level = Blank("levels/Level 1");
        Sprite icon = cache.GetSprite(theme, "theme_icon");
        // A sprite taken from a bundle is cached, so asking again returns the same object.
        Assert.Same(icon, cache.GetSprite(theme, "theme_icon"));
        cache.GetSprite(level, "l01_pic");
        System.Collections.IList reses = (System.Collections.IList)typeof(Cache).GetField("reses", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cache);
        Assert.Equal(2, reses.Count);
        // Two bundles are held in reses, and unloading levels for the garden theme leaves one.
        cache.UnloadLevel("garden");
        Assert.Single(reses);

        // A bundle that failed to open is kept as null, and unloading passes over it.
        string none = Path.Combine(persistent, "levels", "none");
        Assert.Null(cache.GetSprite(none, "x"));
        cache.UnloadLevel("kitchen");
        Assert.Single(reses);
        Assert.Null(cache.GetSprite(none, "x"));
        // UnloadPackageAndLevel empties both reses and abs.
        cache.UnloadPackageAndLevel();
        Assert.Empty(reses);
        Assert.Empty((System.Collections.IList)typeof(Cache).GetField("abs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cache));
    }

    [Fact]
    public void J20_CsvTextAndFilesBecomeRows()
    {
        // The ",," row is dropped, and so are the spaces after commas inside quoted fields: "a, b,
        // c" becomes "a,b,c". Three rows remain.
        List<List<string>> rows = CSVParse.ReadString("name,note\n\"Smith, J\",\"a, b, c\"\n,,\nlast,\"x\"\n");
        Assert.Equal(3, rows.Count);
        Assert.Equal(new[] { "Smith,J", "a,b,c" }, rows[1]);
        Assert.Equal(new[] { "last", "x" }, rows[2]);

        string path = Path.Combine(persistent, "rows.csv");
        CSVParse.SaveCsv(path, rows);
        // Saving quotes only fields that hold a comma, joins rows with \n and ends without a
        // newline. Reading the file back gives the same rows.
        Assert.Equal("name,note\n\"Smith,J\",\"a,b,c\"\nlast,x", File.ReadAllText(path));
        Assert.Equal(rows, CSVParse.ReadCSV(path));
    }

    [Fact]
    public void AQuotedFieldLeftOpenIsDropped()
    {
        // An unclosed quote drops that field and keeps the fields before it.
        Assert.Equal(new[] { "x" }, CSVParse.getArrayWithText("x,\"open"));
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void J22_SnowFallsOnMenusWhenAppParticleIsZero(int particle, bool snow)
    {
        // app.json is written before Boot so that the particle value is in place at start.
        File.WriteAllText(Path.Combine(persistent, "data", "app.json"), "{\"version\":1,\"force_update_version\":1,\"particle\":" + particle + "}");
        Boot();
        GameManager.Instance.DynamicLoadObject("ThemePanel");
        // Particle 0 shows both snow effects on the ThemePanel, and a started level removes them.
        Assert.Equal(snow, GameObject.Find("/Canvas/snowEffect1") != null && GameObject.Find("/Canvas/snowEffect2") != null);
        Blank("levels/Level 1");
        GameManager.Instance.LoadAssetLevelSync();
        Frames(2);
        Assert.Null(GameObject.Find("/Canvas/snowEffect1"));
    }
}
