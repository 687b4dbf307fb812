/*
 * Tests Page, CenterView, the image mesh effects and the hint cooldown on bare objects built in
 * code. MakePage builds a looping Page whose five slots hold the current page in the middle slot
 * with two neighbours on each side. Slots reads the names that the render listener gives those
 * slots. Drags go straight to the drag handlers, and StandIn.Run lets the snap animations finish.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests : GameTest
{
    // A Page over five 1000 x 500 slots, side by side or one under the other, each slot named after
    // the page it shows.
    static Page MakePage(int pages, bool vertical = false)
    {
        GameObject go = new GameObject("Page");
        go.AddComponent<Image>();
        Page page = go.AddComponent<Page>();
        page.horizontal = !vertical;
        page.vertical = vertical;
        page.viewport = go.GetComponent<RectTransform>();
        page.viewport.sizeDelta = new Vector2(1000, 500);
        page.content = Prefabs.Node(go, "Content").GetComponent<RectTransform>();
        for (int i = 0; i < 5; i++)
        {
            RectTransform slot = Prefabs.Node(go, "Content/Slot" + i).GetComponent<RectTransform>();
            slot.anchoredPosition = vertical ? new Vector2(0, i * -500) : new Vector2(i * 1000, 0);
            slot.sizeDelta = new Vector2(1000, 500);
        }
        // The listener names a slot after the page index it renders, but only when its first
        // argument is false.
        page.onPageViewRender.AddListener((previous, slot, index) => { if (!previous) slot.name = index.ToString(); });
        page.pageIndicator = Prefabs.Add<PageIndicator>(go, "Indicator");
        page.pageIndicator.mark = Prefabs.Add<Image>(go, "Indicator/Mark");
        page.pageIndicator.onSprite = Resources.Load<Sprite>("on");
        page.pageIndicator.offSprite = Resources.Load<Sprite>("off");
        // Init takes the page count; the slot count stays five.
        page.Init(pages);
        return page;
    }

    static string[] Slots(Page page)
    {
        return page.content.Cast<Transform>().Select(t => t.name).ToArray();
    }

    /// <summary>
    /// Only x matters, and pressX is where the drag began.
    /// </summary>
    static PointerEventData Pointer(float x, float pressX)
    {
        return new PointerEventData(null) { position = new Vector2(x, 0), pressPosition = new Vector2(pressX, 0) };
    }

    [Fact]
    public void J21_PageFlicksAndDragsThroughEndlessPagesWithItsIndicator()
    {
        Page page = MakePage(7);
        // With seven pages, page 0 sits in the middle slot between 5, 6 and 1, 2. Content at -2000
        // brings that third 1000-px slot into the viewport. There is one indicator mark per page.
        Assert.Equal(new[] { "5", "6", "0", "1", "2" }, Slots(page));
        Assert.Equal(-2000f, page.content.anchoredPosition.x);
        Image[] marks = page.pageIndicator.GetComponentsInChildren<Image>();
        Assert.Equal(7, marks.Length);
        Assert.Equal("on", marks[0].sprite.name);

        // A quick 100-px drag to the left turns to page 1. After 0.3 s the content is still
        // sliding toward -3000; once it settles the slots shift by one page and the marks follow.
        page.OnBeginDrag(Pointer(500, 500));
        page.OnDrag(Pointer(400, 500));
        page.OnEndDrag(Pointer(400, 500));
        StandIn.Run(0.3f);
        Assert.InRange(page.content.anchoredPosition.x, -2999f, -2200f);
        StandIn.Run(1.2f);
        Assert.Equal(1, page.currentPage);
        Assert.Equal(new[] { "6", "0", "1", "2", "3" }, Slots(page));
        Assert.Equal(new[] { "off", "on" }, marks.Take(2).Select(m => m.sprite.name));

        for (int i = 0; i < 2; i++)
        {
            // Holding 0.5 s before a 700-px drag to the right makes a slow drag that still goes
            // back a page. Two of them go 1, 0, 6, wrapping round, and the content is recentred at
            // -2000.
            page.OnBeginDrag(Pointer(200, 200));
            StandIn.Run(0.5f);
            page.OnDrag(Pointer(900, 200));
            page.OnEndDrag(Pointer(900, 200));
            StandIn.Run(1.5f);
        }
        Assert.Equal(6, page.currentPage);
        Assert.Equal("on", marks[6].sprite.name);
        Assert.Equal(-2000f, page.content.anchoredPosition.x);

        // A layout rebuild with autoInit keeps the page count.
        page.autoInit = true;
        page.Rebuild(CanvasUpdate.PostLayout);
        // The rebuild keeps seven pages with page 6 in the middle slot.
        Assert.Equal(new[] { "4", "5", "6", "0", "1" }, Slots(page));

        // A move without animation recentres at once, so the next move still has a slot.
        page.GotoPage(4, false);
        Assert.Equal(-2000f, page.content.anchoredPosition.x);
        page.NextPage();
        StandIn.Run(1.5f);
        Assert.Equal(0, page.currentPage);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PageWrapsEitherWayOnFlicksAndStaysOnASmallSlowDrag(bool vertical)
    {
        Page page = MakePage(4, vertical);
        Image[] marks = page.pageIndicator.GetComponentsInChildren<Image>();
        // The next page is a flick up on a vertical Page, to the left on a horizontal one.
        Vector2 next = vertical ? new Vector2(0, 100) : new Vector2(-100, 0);
        // Four flicks forward wrap from 3 to 0, then four back wrap from 0 to 3. Each time the
        // middle slot and the lit mark name the current page.
        int[] pages = { 1, 2, 3, 0, 3, 2, 1, 0 };
        for (int i = 0; i < pages.Length; i++)
        {
            // A flick is a drag whose begin event has no position and whose end lies 100 px away,
            // with no wait in between.
            PointerEventData flick = new PointerEventData(null) { position = i < 4 ? next : -next };
            page.OnBeginDrag(new PointerEventData(null));
            page.OnDrag(flick);
            page.OnEndDrag(flick);
            StandIn.Run(1.5f);
            Assert.Equal(pages[i], page.currentPage);
            Assert.Equal(pages[i].ToString(), Slots(page)[2]);
            Assert.Equal("on", marks[pages[i]].sprite.name);
        }

        page.OnBeginDrag(new PointerEventData(null));
        StandIn.Run(0.5f);
        // A 200-px move after a 0.5 s hold leaves the page at 0, while J21's 700-px slow drag did
        // turn the page.
        PointerEventData slow = new PointerEventData(null) { position = next * 2 };
        page.OnDrag(slow);
        page.OnEndDrag(slow);
        StandIn.Run(1.5f);
        Assert.Equal(0, page.currentPage);
    }

    [Fact]
    public void CenterViewCentresATappedItemAndSelectsTheCentredOne()
    {
        GameObject go = new GameObject("CenterView");
        CenterView view = go.AddComponent<CenterView>();
        view.vertical = false;
        view.content = Prefabs.Node(go, "Content").GetComponent<RectTransform>();
        CenterViewItem[] items = Enumerable.Range(0, 3).Select(i => Prefabs.Add<CenterViewItem>(go, "Content/Item" + i)).ToArray();
        for (int i = 0; i < 3; i++)
        {
            // Items sit 300 px apart along x.
            items[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 300, 0);
            items[i].clickToCenter = true;
        }
        int selected = 0;
        view.onSelect.AddListener(() => selected++);
        Frames(1);

        // Tapping an item that is not centred only centres it: content moves to -600, bringing
        // Item2 to the origin, and onSelect is not raised. Tapping the centred item then raises
        // onSelect once.
        items[2].OnPointerClick(new PointerEventData(null));
        StandIn.Run(2f);
        Assert.Equal(-600f, view.content.anchoredPosition.x);
        Assert.Same(items[2].gameObject, view.CenterItem);
        Assert.Equal(0, selected);
        items[2].OnPointerClick(new PointerEventData(null));
        Assert.Equal(1, selected);
    }

    [Fact]
    public void ImageEffectsShapeTheMesh()
    {
        ExtendImage extended = new GameObject("Extended").AddComponent<ExtendImage>();
        extended.sprite = Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), Vector2.zero);
        extended.extend = new Vector2(20, 10);
        // Native size adds extend to the 200 x 100 sprite, giving 220 x 110.
        extended.SetNativeSize();
        Assert.Equal(new Vector2(220, 110), extended.rectTransform.sizeDelta);
        extended.Rebuild(CanvasUpdate.PreRender);
        // The mesh's right edge is at 100, half the sprite's width rather than half of 220.
        Assert.Equal(100f, extended.vertices.Max(v => v.position.x), 3);

        Image shaded = new GameObject("Shaded").AddComponent<Image>();
        shaded.rectTransform.sizeDelta = new Vector2(100, 100);
        // The Gradient colours vertices above the centre white and those below black.
        shaded.gameObject.AddComponent<UnityEngine.UI.Gradient>();
        shaded.Rebuild(CanvasUpdate.PreRender);
        Assert.All(shaded.vertices, v => Assert.Equal(v.position.y > 0 ? (Color32)Color.white : (Color32)Color.black, v.color));

        Empty4Raycast empty = new GameObject("Empty").AddComponent<Empty4Raycast>();
        empty.rectTransform.sizeDelta = new Vector2(100, 100);
        // Empty4Raycast builds no vertices yet remains a raycast target.
        empty.Rebuild(CanvasUpdate.PreRender);
        Assert.Empty(empty.vertices);
        Assert.True(empty.raycastTarget);
    }

    [Fact]
    public void HintIntervalCoolsDownForAMinuteAndProgressBarFillsInThree()
    {
        GameObject go = new GameObject("Hint");
        Button button = go.AddComponent<Button>();
        button.interactable = false;
        HintInterval interval = go.AddComponent<HintInterval>();
        interval.progress = Prefabs.Add<Image>(go, "Progress");
        Image bar = Prefabs.Add<Image>(go, "Bar");
        bar.gameObject.AddComponent<ProgressBar>();
        // The button starts out not interactable. The ProgressBar fills in 3 s (half at 1.5 s) and
        // the cooldown lasts 60 s (half at 30 s). After 60.1 s timing stops, the button is
        // interactable again, progress is back at 0 and the bar is full.
        interval.StartTiming(go);
        StandIn.Run(1.5f);
        Assert.Equal(0.5f, bar.fillAmount, 1);
        StandIn.Run(28.5f);
        Assert.Equal(0.5f, interval.progress.fillAmount, 1);
        Assert.True(interval.IsTiming());
        StandIn.Run(30.1f);
        Assert.False(interval.IsTiming());
        Assert.True(button.interactable);
        Assert.Equal(0f, interval.progress.fillAmount);
        Assert.Equal(1f, bar.fillAmount);
    }
}
