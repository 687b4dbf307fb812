using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DownloadTests : GameTest
{
    [Fact]
    public void J4_ThemesThumbnailsAndGameFilesDownload()
    {
        MakeScene(Serve());
        Find<UpdateManager>("/Global").enabled = false;
        Frames(1);
        Packages packages = Packages.Instance;
        // Waits until every theme has both its cover and its music. The asserts below show the
        // cover saved as NAME.jpg and a second file with no extension beside it.
        RunUntil(() => packages.data.All(p => p.thumb_ready && p.music_ready));
        Assert.True(File.Exists(Path.Combine(persistent, "packages", "garden.jpg")));
        Assert.True(File.Exists(Path.Combine(persistent, "packages", "garden")));

        Package kitchen = packages.data[0];
        // Kitchen is the first theme in the shipped data. CheckReady(null) starts its levels'
        // thumbnails, which land as levels/NAME.jpg.
        kitchen.CheckReady(null);
        RunUntil(() => kitchen.levels.All(l => l.thumb_ready));
        Assert.True(File.Exists(Path.Combine(persistent, "levels", "Level 3.jpg")));

        List<float> fills = new List<float>();
        // Keeps every progress value sent while the game file downloads. The last one must be
        // exactly 1, so the final report is the complete one.
        Messenger.AddListener<float>("Downloading", fills.Add);
        string downloaded = null;
        DownloadManager.Instance.DownloadGame("Level 2", name => downloaded = name);
        RunUntil(() => downloaded == "Level 2");
        Assert.True(File.Exists(Path.Combine(persistent, "levels", "Level 2")));
        Assert.Equal(1f, fills.Last());
    }

    [Fact]
    public void AFailedDownloadLeavesNoFileAndReportsAFault()
    {
        string storage = Serve();
        MakeScene(storage);
        DownloadManager.Instance.DownloadGame("Level 9", name => Assert.Fail("no callback"));
        RunUntil(() => Logged("Download Failed: " + storage + "/v0/b/game-storage.appspot.com/o/hidd%2Fgraphs%2FLevel%209a?alt=media") == 1);
        string path = Path.Combine(persistent, "levels", "Level 9");
        Assert.False(File.Exists(path));

        // The file is written first, so the next part checks that a failing GetFileAsync removes a
        // file already at the target path, not only that it never creates one.
        Blank("levels/Level 9");
        bool? faulted = null;
        Downloaders.Instance.GetFileAsync(Downloaders.Instance.GetReferenceFromUrl("gs://game-storage.appspot.com/hidd/graphs/Level 9a"), path)
            .ContinueWith(isFaulted => faulted = isFaulted);
        RunUntil(() => faulted != null);
        Assert.True(faulted.Value);
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void ReferenceFromUrlPointsAtTheStorageHost()
    {
        MakeScene("http://127.0.0.1:8089");
        Assert.Equal("http://127.0.0.1:8089/v0/b/game-storage.appspot.com/o/hidd%2Fgraphs%2FLevel%201a?alt=media",
            Downloaders.Instance.GetReferenceFromUrl("gs://game-storage.appspot.com/hidd/graphs/Level 1a"));
    }

    [Fact]
    public void ThemeIsReadyOnlyWhenCoverAndMusicAreIn()
    {
        string folder = Path.Combine(persistent, "storage");
        Directory.CreateDirectory(Path.Combine(folder, "hidd", "packages"));
        // The served folder holds only the Kitchen cover, so Kitchen's other download can never
        // finish.
        File.Copy(Path.Combine(repo, "stubs", "storage", "hidd", "packages", "kitchen.jpg"), Path.Combine(folder, "hidd", "packages", "kitchen.jpg"));
        MakeScene(Serve(folder));
        Find<UpdateManager>("/Global").enabled = false;
        bool ready = false;
        Messenger.AddListener("PackageReady", () => ready = true);
        Package kitchen = Packages.Instance.data[0];
        RunUntil(() => kitchen.thumb_ready);
        Frames(10);
        Assert.False(kitchen.music_ready);
        // Ten more frames after the cover arrives still leave music_ready false, and no
        // PackageReady is dispatched.
        Assert.False(ready);

        // Calling CheckThumbReady directly reports the cover as present and sets music_ready to
        // true, with no music file served.
        Assert.True(Packages.Instance.CheckThumbReady("kitchen"));
        Assert.True(kitchen.music_ready);
    }

    [Fact]
    public void ThumbnailsDownloadAFewAtATime()
    {
        MakeScene(Serve());
        Find<UpdateManager>("/Global").enabled = false;
        Package package = new Package();
        for (int i = 1; i <= 8; i++)
            package.levels.Add(new Level { name = "Level " + i, words_data = "a|b" });
        package.CheckReady(null);
        // Right after CheckReady, eight levels need thumbnails, but only one to four are
        // downloading at once. All eight must still finish.
        Assert.InRange(package.levels.Count(l => l.IsDownloading), 1, 4);
        RunUntil(() => package.levels.All(l => l.thumb_ready));
    }
}
