/*
 * Runs the AR card carousel and the vertical grid snapping end to end: each test resets the shared
 * engine state, loads a scene whose registered builder fills the shared fields (sr, snap, vs, vl
 * and the rest), runs frames, then feeds pointer drags and checks focus, centring, scale and
 * normalized scroll position. Engine.Reset has to come before anything else in a test because that
 * state is shared across tests. Both builders assign sr, so each test uses only one of them.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class CarouselTests
{
    ScrollRect sr;
    ARCardScrollSnap snap;
    GameObject menu, template;
    VerticalScrollSnap vs;
    VerticalScrollLerp vl;
    CollectibleItem[] cards;
    /// <summary>
    /// The carousel reads this key at start; the tests store an image name under it and then check
    /// whether it is cleared.
    /// </summary>
    const string RecentKey = "most_recent_ar_card_unlocked_name";

    /// <summary>
    /// Sets the item's private fields directly and registers it under
    /// Collectibles/Items/&lt;name&gt; so the carousel can load it as a resource; the texture name
    /// img_&lt;name&gt; is what SelectCard matches on.
    /// </summary>
    static CollectibleItem Card(string name, int num, bool ar, bool primary = false)
    {
        var c = ScriptableObject.CreateInstance<CollectibleItem>();
        Engine.SetField(c, "cardNumber", num);
        Engine.SetField(c, "isARCard", ar);
        Engine.SetField(c, "primarySnapTarget", primary);
        Engine.SetField(c, "image", new Texture2D(1, 1) { name = "img_" + name });
        Engine.RegisterResource("Collectibles/Items/" + name, c);
        return c;
    }

    /// <summary>
    /// An EventSystem is created with each view so the simulated drags are dispatched. The view is
    /// 1000x700 and centred at (960, 540), so a card centred in it sits at world x 960, the value
    /// AssertCentredAndSelected checks within 10 units.
    /// </summary>
    static ScrollRect View(string name)
    {
        new GameObject("EventSystem", typeof(EventSystem));
        var view = new GameObject(name, typeof(RectTransform));
        var vr = (RectTransform)view.transform;
        vr.sizeDelta = new Vector2(1000, 700);
        vr.position = new Vector3(960, 540, 0);
        return view.AddComponent<ScrollRect>();
    }

    /// <summary>
    /// SetParent with false keeps the size and position given in parent-local terms rather than
    /// preserving a world placement.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, Vector2 size)
    {
        var r = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        r.SetParent(parent, false);
        r.sizeDelta = size;
        return r;
    }

    /// <summary>Menu scene: AR scroll view with an inactive-card category template (cards 300 wide, 40 apart, padding 350,
    /// so card i is centred at normalized position i/4), the carousel and a menu panel. AR cards a..e (c primary) and a non-AR x.</summary>
    void BuildCarousel()
    {
        // The cards are out of order on purpose so the test can check the carousel sorts them by
        // cardNumber into a..e. x is not an AR card and shares number 2 with b, so it must be
        // filtered out, not sorted in. cards[0] is e and ends up last.
        cards = new[] { Card("e", 5, true), Card("a", 1, true), Card("x", 2, false), Card("c", 3, true, true), Card("b", 2, true), Card("d", 4, true) };
        Engine.RegisterScene("Menu", () =>
        {
            sr = View("ARScroll");
            sr.vertical = false;
            snap = sr.gameObject.AddComponent<ARCardScrollSnap>();
            var tr = Rect("Template", sr.transform, new Vector2(100, 700));
            tr.pivot = new Vector2(0, 0.5f);
            tr.anchoredPosition = new Vector2(-500, 0);
            template = tr.gameObject;
            var cv = template.AddComponent<CategoryView>();
            var card = Rect("Card", tr, new Vector2(300, 400)).gameObject;
            var iv = card.AddComponent<CollectibleItemView2D>();
            Engine.SetField(iv, "image", Rect("Img", card.transform, Vector2.one).gameObject.AddComponent<RawImage>());
            // The card is inactive so it is not counted as a view itself; only the copies made
            // from it are.
            card.SetActive(false);
            Engine.SetField(cv, "itemTemplate", iv);
            // Worked layout: 5 cards of 300 with 4 gaps of 40 plus 2 paddings of 350 make 2360,
            // leaving 1360 to scroll past the 1000 view. Card i is centred 500 + 340i from the
            // content's left edge, which lines up with the view centre at 500 when 1360p = 340i,
            // so p = i/4.
            Engine.SetField(cv, "padding", 350f);
            menu = new GameObject("MenuPanel");
            var car = new GameObject("Caroussel").AddComponent<CarousselView>();
            Engine.SetField(car, "categoryPrefab", cv);
            Engine.SetField(car, "horizontalScrollRect", sr);
            Engine.SetField(car, "menu", menu);
            Engine.SetField(car, "arCardScrollSnap", snap);
        });
        Engine.LoadScene("Menu");
    }

    CollectibleItemView2D[] Views => sr.content.GetComponentsInChildren<CollectibleItemView2D>();
    CollectibleItemView2D ViewOf(string n) => Views.First(v => v.name == n);

    void AssertCentredAndSelected(string n)
    {
        Assert.Equal(n, snap.GetFocusedCollectibleItem().name);
        Assert.InRange(ViewOf(n).transform.position.x, 950f, 970f);
        foreach (var v in Views)
        {
            // The focused card has scale 1 and every other card 0.8, checked to 3 decimals.
            Assert.Equal(v.name == n ? 1f : 0.8f, v.transform.localScale.x, 3);
        }
    }

    [Fact]
    public void CarouselBuildsArCardsInCardOrderCentredOnPrimary()
    {
        Engine.Reset();
        BuildCarousel();
        Engine.Run(3, 0.05f);

        // Unity's object-to-bool conversion is false for a destroyed object, so this checks that
        // the template was destroyed after use.
        Assert.False(template);
        Assert.False(menu.activeSelf);
        Assert.Equal("VirtualCategory", sr.content.name);
        Assert.Same(sr.transform, sr.content.parent);
        Assert.Equal(new[] { "a", "b", "c", "d", "e" }, Views.Select(v => v.name));
        // cards[0] is e, so its texture must be on the fifth view.
        Assert.Same(cards[0].GetImage, Views[4].GetComponentInChildren<RawImage>().texture);
        AssertCentredAndSelected("c");
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("img_b", "b", "")]      // an unlocked AR card is focused once and the name cleared
    [InlineData("img_x", "c", "img_x")] // a name with no AR card: primary, name kept
    public void CarouselStartsOnMostRecentUnlockedCard(string stored, string centred, string left)
    {
        Engine.Reset();
        PlayerPrefs.SetString(RecentKey, stored);
        BuildCarousel();
        Engine.Run(3, 0.05f);

        AssertCentredAndSelected(centred);
        Assert.Equal(left, PlayerPrefs.GetString(RecentKey));
    }

    [Fact]
    public void DragDropsFocusThenSettlesOnNearestCard()
    {
        Engine.Reset();
        BuildCarousel();
        Engine.Run(3, 0.05f);

        // c moves 250 left: d ends 90 right of centre, c 250 left of it.
        Engine.BeginDrag(sr.gameObject, new Vector2(960, 540));
        // The first 60 units come off c, and focus must already be dropped while the drag is under
        // way.
        Engine.DragTo(sr.gameObject, new Vector2(900, 540));
        Engine.Step(0.05f);
        Assert.Null(snap.GetFocusedCollectibleItem());
        for (int i = 1; i <= 20; i++)
        {
            // Twenty further steps of 9.5 move the pointer to 710, 250 left in total. d was 340
            // right of centre and ends 90 right, so it is the nearest card.
            Engine.DragTo(sr.gameObject, new Vector2(900 - 9.5f * i, 540));
            Engine.Step(0.05f);
        }
        Engine.EndDrag(sr.gameObject, new Vector2(710, 540));
        Engine.Run(3, 0.05f);

        AssertCentredAndSelected("d");
    }

    [Fact]
    public void OverscrollPastFivePercentTargetsNearestCardAndSpringsBack()
    {
        Engine.Reset();
        BuildCarousel();
        Engine.Run(3, 0.05f);

        // From c (0.5) the content is pulled right far past its start (a at 0).
        Engine.BeginDrag(sr.gameObject, new Vector2(200, 540));
        for (int i = 1; i <= 20; i++)
        {
            // Twenty steps of 80 pull the content 1600 to the right. The position stays between
            // -0.05 and -0.06, about 68 to 82 of the 1360 scroll range, and a is already focused
            // before release.
            Engine.DragTo(sr.gameObject, new Vector2(200 + 80 * i, 540));
            Engine.Step(0.05f);
        }
        Assert.InRange(sr.horizontalNormalizedPosition, -0.06f, -0.05f);
        Assert.Equal("a", snap.GetFocusedCollectibleItem().name);
        Engine.EndDrag(sr.gameObject, new Vector2(1800, 540));
        Engine.Run(3, 0.05f);

        AssertCentredAndSelected("a");
        Assert.InRange(sr.horizontalNormalizedPosition, -0.01f, 0.01f);
    }

    [Fact]
    public void SelectCardMovesToCardWithThatImageName()
    {
        Engine.Reset();
        BuildCarousel();
        Engine.Run(3, 0.05f);

        // A card with no view in the carousel (x is not an AR card) leaves the focus where it was.
        snap.SelectCard(cards[2]);
        Engine.Run(1, 0.05f);
        AssertCentredAndSelected("c");
        // As MenuView's Dinos/Oceans payload: an item object matched by its image resource name.
        var payload = ScriptableObject.CreateInstance<CollectibleItem>();
        Engine.SetField(payload, "image", new Texture2D(1, 1) { name = "img_d" });
        // The payload is a separate item object that is not registered anywhere; only its image
        // name, img_d, ties it to card d.
        snap.SelectCard(payload);
        Engine.Run(3, 0.05f);

        AssertCentredAndSelected("d");
        Assert.Empty(Engine.Errors);
    }

    /// <summary>Book scene: a 1000x700 vertical scroll view, its content (880x940, 3 rows of 4) with a GridLayoutSorter
    /// over 12 cells, placed at the bottom; rows sit at normalized positions 1, 0.5 and 0.</summary>
    void BuildGrid()
    {
        Engine.RegisterScene("Book", () =>
        {
            sr = View("Grid");
            sr.horizontal = false;
            // The scroll range is 940 - 700 = 240, so the three rows are 120 apart. The top-left
            // pivot at y 590 puts the content's bottom edge at -350, level with the bottom of the
            // view.
            var cr = Rect("Content", sr.transform, new Vector2(880, 940));
            cr.pivot = new Vector2(0, 1);
            cr.anchoredPosition = new Vector2(-500, 590);
            sr.content = cr;
            cr.gameObject.AddComponent<GridLayoutSorter>();
            for (int k = 0; k < 12; k++)
            {
                Rect("Cell" + k, cr, Vector2.one);
            }
            vs = sr.gameObject.AddComponent<VerticalScrollSnap>();
            vl = sr.gameObject.AddComponent<VerticalScrollLerp>();
        });
        Engine.LoadScene("Book");
    }

    float Norm => sr.verticalNormalizedPosition;

    [Fact]
    public void GridStartsAtTopAndQuickSwipeMovesOneRow()
    {
        Engine.Reset();
        BuildGrid();
        Engine.Run(0.2f, 0.05f);

        Assert.Equal(1f, Norm, 3);
        // With 4 cells per row, cell 5 is in the second row and second column.
        Assert.Equal(new Vector2(320, -470), ((RectTransform)sr.content.GetChild(5)).anchoredPosition);
        // 60 units up in 3 frames: well within 20 frames and 0.02 of the range.
        Engine.Drag(sr.gameObject, new Vector2(960, 400), new Vector2(960, 460), 3, 0.02f);
        // Scrolling stays off while a snap is moving the content and is turned back on once it
        // settles.
        Assert.False(sr.vertical);
        Engine.Run(1, 0.05f);

        Assert.InRange(Norm, 0.49f, 0.51f);
        Assert.True(sr.vertical);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(2, 50, 30, 0.5f)]   // slow drag under half a row: back to row 2
    [InlineData(2, -90, 30, 1f)]    // slow drag ending nearest the first row: row 1
    [InlineData(2, -60, 3, 1f)]     // quick swipe down past half a row: row 1
    [InlineData(1, -60, 3, 1f)]     // first row stays put
    [InlineData(3, 60, 3, 0f)]      // last row stays put
    public void DragSnapsToRow(int row, int dy, int frames, float expected)
    {
        Engine.Reset();
        BuildGrid();
        Engine.Run(0.2f, 0.05f);
        // Row 1 maps to position 1, row 2 to 0.5 and row 3 to 0.
        sr.verticalNormalizedPosition = 1f - 0.5f * (row - 1);
        Engine.Step(0.05f);

        // Thirty frames of 0.05 give a slow 1.5-second drag; three frames of 0.02 give a quick
        // swipe.
        Engine.Drag(sr.gameObject, new Vector2(960, 400), new Vector2(960, 400 + dy), frames, frames > 20 ? 0.05f : 0.02f);
        // This is read right after release, to tell whether a snap started.
        bool snapping = !sr.vertical;
        Engine.Run(1.5f, 0.05f);

        // The 0.012 tolerance is about 3 units of the 240 range. For example, on row 2, 50 units
        // is under half of the 120-unit row, so the content returns; 90 units passes the 60-unit
        // halfway point, so it moves to row 1.
        Assert.InRange(Norm, expected - 0.012f, expected + 0.012f);
        // A snap is expected except when the drag pushes past the first row or past the last row.
        Assert.Equal(!(row == 1 && dy < 0 || row == 3 && dy > 0), snapping);
        Assert.True(sr.vertical);
    }

    [Fact]
    public void MoveToRowAndMoveToTopLerpThenGiveScrollingBack()
    {
        Engine.Reset();
        BuildGrid();
        Engine.Run(0.2f, 0.05f);

        // Cell 9 is in the third row, so the target position is 0.
        vs.MoveToRow(9);
        Engine.Step(0.05f);
        Assert.False(sr.vertical);
        Assert.InRange(Norm, 0.01f, 0.99f);
        Engine.Run(1.5f, 0.05f);
        Assert.InRange(Norm, 0f, 0.012f);
        Assert.True(sr.vertical);

        // MoveToTop must also lock scrolling during its lerp and unlock it once the top is
        // reached.
        vl.MoveToTop(15f);
        Engine.Step(0.05f);
        Assert.False(sr.vertical);
        Engine.Run(1, 0.05f);
        Assert.InRange(Norm, 0.988f, 1f);
        Assert.True(sr.vertical);
        Assert.Empty(Engine.Errors);
    }
}
