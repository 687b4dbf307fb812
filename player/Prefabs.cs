/*
 * The engine's prefabs, which are not part of this source: plain placeholders that stand for the
 * screens, effects and level bundles that the scripts load, each holding just the objects and fields
 * that its script looks up. Player.MakeScene puts them in the stand-in's asset table; the tests take
 * them from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OneP.InfinityScrollView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every placeholder prefab by registering an object through StandIn.Prefab and then wiring
/// the script's public fields to child objects made at slash-separated paths. Node walks or creates
/// those paths, and Add and Rect build on it, so a path named twice always means the same child
/// object. Order matters where one prefab refers to another: the LevelItem and TextItem prefabs
/// exist before LevelPanel and FirebasePanel take them as item prefabs. Level makes the bundles
/// that the level loop registers.
/// </summary>
public static class Prefabs
{
    public static GameObject Node(GameObject parent, string path)
    {
        // Starts at the parent and descends one path segment at a time.
        GameObject go = parent;
        foreach (string name in path.Split('/'))
        {
            // Transform.Find only searches the current object's children here, because each
            // segment is a single name. Missing segments are created, so "GUI/Timer/Progress/Bar"
            // makes any of GUI, Timer and Progress that don't exist yet.
            Transform child = go.transform.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                child.SetParent(go.transform);
            }
            go = child.gameObject;
        }
        return go;
    }

    public static T Add<T>(GameObject parent, string path) where T : Component
    {
        // Each call adds a new component even if the node already has one. The node itself is
        // reused, as with the Image and the Button on "GUI/HintButton".
        return Node(parent, path).AddComponent<T>();
    }

    static RectTransform Rect(GameObject parent, string path, float x, float y, float w, float h)
    {
        // Reads the RectTransform already on the node, then sets x and y as its anchored position
        // and w and h as its size.
        RectTransform rt = Node(parent, path).GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    public static void Build()
    {
        foreach (string name in new[] { "Particle", "HintEffect", "FindEffect", "ErrorTips", "snowEffect1", "snowEffect2", "SubscribePanel", "RateUsPanel", "NotificationPanel" })
        {
            GameObject go = StandIn.Prefab("Prefab/" + name);
            // Type.GetType returns null when the assembly has no type of that name. Such a prefab
            // stays a bare object, which is enough for effects that are only instantiated.
            Type script = Type.GetType(name + ", Assembly-CSharp");
            if (script != null)
                go.AddComponent(script);
        }
        StandIn.Prefab("Prefab/StarRay").AddComponent<Image>();
        TapWrong tap = StandIn.Prefab("Prefab/TapWrong").AddComponent<TapWrong>();
        // The TapWrong script's image field points at an Image on its own object.
        tap.tapWrong = tap.gameObject.AddComponent<Image>();

        AudioManager audio = StandIn.Prefab("Prefab/AudioObject").AddComponent<AudioManager>();
        // The array keeps the clips in the listed order. A name with no clip under Sound leaves a
        // null in its slot, because Resources.Load returns null.
        audio.fixedSound = new[] { "menu", "button", "popup", "hint", "tapwrong", "game_complete", "loading" }
            .Select(n => Resources.Load<AudioClip>("Sound/" + n)).ToArray();

        GameObject go2 = StandIn.Prefab("Prefab/LoadingPanel");
        LoadingPanel loading = go2.AddComponent<LoadingPanel>();
        loading.progress = Node(go2, "Progress");
        loading._loadingBar = Add<Image>(go2, "Progress/Bar");
        loading.playButton = Node(go2, "Play");
        // The play button starts hidden.
        loading.playButton.SetActive(false);
        loading.gui = Node(go2, "GUI").transform;
        loading.policy = Node(go2, "GUI/Policy").transform;
        loading.background = Add<Image>(go2, "Background");
        loading.background.sprite = Resources.Load<Sprite>("Image/home_bg_phone@3x");

        GameObject item = StandIn.Prefab("Prefab/ThemeItem");
        ThemeItem themeItem = item.AddComponent<ThemeItem>();
        themeItem.themeNameText = Add<Text>(item, "Name");
        themeItem.starCountText = Add<Text>(item, "Stars");
        themeItem.lockIcon = Node(item, "Lock");
        themeItem.themeBG = Add<Image>(item, "Cover");
        themeItem.newFlag = Node(item, "New");

        GameObject go3 = StandIn.Prefab("Prefab/ThemePanel");
        ThemePanel themes = go3.AddComponent<ThemePanel>();
        GameObject pageObject = Node(go3, "Page");
        pageObject.AddComponent<Image>();
        Page page = pageObject.AddComponent<Page>();
        page.vertical = false;
        // Rect finds the "Page" object made just above, so the viewport is the pager's own object,
        // sized 1497 by 900.
        page.viewport = Rect(go3, "Page", 0, 0, 1497, 900);
        page.content = Node(pageObject, "Content").GetComponent<RectTransform>();
        // The persistent listener names ThemePanel's method as a string, so renaming
        // OnPageViewRender silently breaks the page rendering link.
        page.onPageViewRender.AddPersistentListener(themes, "OnPageViewRender");
        page.pageIndicator = Add<PageIndicator>(go3, "Indicator");
        page.pageIndicator.mark = Add<Image>(go3, "Indicator/Mark");
        page.pageIndicator.onSprite = Resources.Load<Sprite>("Image/dot_on");
        page.pageIndicator.offSprite = Resources.Load<Sprite>("Image/dot_off");
        themes.themePage = page;
        themes.titleBG = Add<Image>(go3, "TitleBG").rectTransform;
        themes.setting = Node(go3, "Setting").GetComponent<RectTransform>();

        GameObject go4 = StandIn.Prefab("Prefab/LevelItem");
        LevelItem levelItem = go4.AddComponent<LevelItem>();
        // The item is 400 by 700 and holds two 400 by 300 rows. Row 0 ("Top") sits at y = 175 and
        // row 1 ("Bottom") at y = -175, so together they fill the full 700 height.
        go4.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 700);
        string[] rows = { "Top", "Bottom" };
        levelItem.images = new Image[2];
        levelItem.newLevels = new GameObject[2];
        levelItem.displays = new GameObject[2];
        for (int r = 0; r < 2; r++)
        {
            levelItem.displays[r] = Rect(go4, rows[r], 0, r == 0 ? 175 : -175, 400, 300).gameObject;
            levelItem.images[r] = Add<Image>(go4, rows[r] + "/Thumb");
            levelItem.newLevels[r] = Node(go4, rows[r] + "/New");
            // ToArray runs the Select inside this iteration, so the lambda sees the current r.
            // Each row gets its own Star0 to Star4 under its own Stars node.
            Image[] stars = Enumerable.Range(0, 5).Select(i => Add<Image>(go4, rows[r] + "/Stars/Star" + i)).ToArray();
            if (r == 0)
                levelItem.stars1 = stars;
            else
                levelItem.stars2 = stars;
        }

        GameObject go5 = StandIn.Prefab("Prefab/LevelPanel");
        LevelPanel levels = go5.AddComponent<LevelPanel>();
        GameObject scrollView = Node(go5, "ScrollView");
        // The ScrollRect and its content come first, so the InfinityScrollView added to the same
        // object finds them. Its item prefab is the LevelItem built above.
        scrollView.AddComponent<ScrollRect>().content = Node(scrollView, "Content").GetComponent<RectTransform>();
        levels.scrollView = scrollView.AddComponent<InfinityScrollView>();
        levels.scrollView.itemPrefab = go4;
        levels.title = Add<Text>(go5, "TitleBG/Title");
        levels.titleBG = Add<Image>(go5, "TitleBG").rectTransform;
        levels.setting = Node(go5, "Setting").GetComponent<RectTransform>();
        levels.back = Node(go5, "Back").GetComponent<RectTransform>();

        // The game screen, and the same under the name that the iPhone X layout loads.
        foreach (string screen in new[] { Constants.GamePanel, Constants.GamePanelX })
        {
            // Each name gets its own prefab with the same layout, so a change to one screen's
            // objects must hold for both.
            GameObject go6 = StandIn.Prefab("Prefab/" + screen);
            GamePanel game = go6.AddComponent<GamePanel>();
            game.gui = Node(go6, "GUI");
            game.pauseButton = Add<Button>(go6, "GUI/PauseButton");
            Add<Image>(go6, "GUI/HintButton");
            game.hintButton = Add<Button>(go6, "GUI/HintButton");
            // The hint count starts as "x2".
            Add<Text>(go6, "GUI/HintButton/Count").text = "x2";
            // The word strip is 1600 wide and 216 high, placed at y = -400.
            Rect(go6, "GUI/ScrollView", 0, -400, 1600, 216);
            Add<GridLayoutGroup>(go6, "GUI/ScrollView/Grid");
            Node(go6, "GUI/ScrollView/Grid/Words");
            game.scroll = Add<ScrollRect>(go6, "Scroll");
            game.scroll.viewport = Node(go6, "Scroll/Viewport").GetComponent<RectTransform>();
            game.scroll.content = Node(go6, "Scroll/Viewport/Content").GetComponent<RectTransform>();
            GameTimer timer = Add<GameTimer>(go6, "GUI/Timer");
            timer.progress = Node(go6, "GUI/Timer/Progress");
            timer.progressbar = Add<Image>(go6, "GUI/Timer/Progress/Bar");
            // The timer starts with an empty star list and four digit texts, Digit0 to Digit3.
            timer.stars = new List<Image>();
            timer.time = Enumerable.Range(0, 4).Select(i => Add<Text>(go6, "GUI/Timer/Digit" + i)).ToArray();
        }

        GameObject words = StandIn.Prefab("Prefab/Words");
        Add<Text>(words, "Text");

        GameObject go7 = StandIn.Prefab("Prefab/CompletePanel");
        CompletePanel complete = go7.AddComponent<CompletePanel>();
        complete.titleBG = Node(go7, "TitleBG").transform;
        complete.timeText = Add<Text>(go7, "Time");
        // Big stars carry Images; pad stars are plain nodes.
        complete.bigStars = Enumerable.Range(0, 5).Select(i => Add<Image>(go7, "Stars/Big" + i).gameObject).ToArray();
        complete.padStars = Enumerable.Range(0, 5).Select(i => Node(go7, "Stars/Pad" + i)).ToArray();

        GameObject go8 = StandIn.Prefab("Prefab/PausePanel");
        PausePanel pause = go8.AddComponent<PausePanel>();
        // Resume and Quit sit 600 apart, at x = -300 and x = 300, each 200 by 100.
        pause.resume = Rect(go8, "Resume", -300, 0, 200, 100);
        pause.quit = Rect(go8, "Quit", 300, 0, 200, 100);

        GameObject go9 = StandIn.Prefab("Prefab/SettingPanel");
        SettingPanel setting = go9.AddComponent<SettingPanel>();
        setting.toggleBG = Add<Image>(go9, "Switch");
        setting.toggle = Add<Image>(go9, "Switch/Block");
        // The block starts at local x = -33. SwitchBlock on the same Switch node gets the block
        // and the panel.
        setting.toggle.transform.localPosition = new Vector3(-33, 0, 0);
        SwitchBlock switchBlock = Add<SwitchBlock>(go9, "Switch");
        switchBlock.block = setting.toggle.transform;
        switchBlock.panel = setting;

        GameObject go10 = StandIn.Prefab("Prefab/Dialog");
        Dialog dialog = go10.AddComponent<Dialog>();
        dialog.background = Add<Image>(go10, "Background").transform;
        dialog.title = Add<Text>(go10, "Title");
        dialog.message = Add<Text>(go10, "Message");
        dialog.left = Add<Button>(go10, "Left");
        Add<Text>(go10, "Left/Text");
        dialog.right = Add<Button>(go10, "Right");
        Add<Text>(go10, "Right/Text");

        GameObject go11 = StandIn.Prefab("Prefab/AdsLoading");
        AdsLoading ads = go11.AddComponent<AdsLoading>();
        ads.playButton = Node(go11, "Play");
        ads.progress = Node(go11, "Progress");
        ads.progressBar = Add<Image>(go11, "Progress/Bar");

        GameObject line = StandIn.Prefab("Prefab/TextItem");
        line.AddComponent<Text>();
        line.AddComponent<TextItem>();
        GameObject go12 = StandIn.Prefab("Prefab/FirebasePanel");
        go12.AddComponent<FirebasePanel>();
        // The events panel lists its lines with the TextItem prefab made just above.
        go12.AddComponent<InfinityScrollView>().itemPrefab = line;

        // The levels' bundles: l01 to l08, for the shipped data and the storage stand-in's.
        for (int i = 1; i <= 8; i++)
            Level("l" + i.ToString("D2"));
    }

    // A level's bundle prefab: its objects named as the level's words, each a 100 x 100 image.
    static void Level(string name)
    {
        // Unlike the screens, a bundle is registered under its bare name, for example "l03" rather
        // than "Prefab/l03".
        GameObject level = StandIn.Prefab(name);
        level.AddComponent<GameLevel>();
        // The background takes the upper-cased name: "l03" gives "L03_bg", sized 2048 by 1536.
        Add<Image>(level, name.ToUpper() + "_bg").rectTransform.sizeDelta = new Vector2(2048, 1536);
        Add<Image>(level, "Icons");
        // Eighteen objects, obj01 to obj18, are laid out on one row.
        for (int i = 1; i <= 18; i++)
        {
            Image image = Add<Image>(level, "obj" + i.ToString("D2"));
            // With x = i * 110 - 1000, obj01 sits at -890 and obj18 at 980. The 110 step leaves a
            // 10-unit gap between neighbours, so taps never land on two objects at once.
            image.rectTransform.anchoredPosition = new Vector2(i * 110 - 1000, 0);
            image.rectTransform.sizeDelta = new Vector2(100, 100);
        }
    }
}
