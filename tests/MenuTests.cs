/*
 * Drives the 2D menu scene through a scripted engine. Assets builds three collectible categories
 * with two cards each, and Build registers the Menu2D scene, three World scenes and an empty
 * ARScanner scene, wiring private fields by name. Launch marks cards unlocked in PlayerPrefs,
 * builds both and loads the menu. Each test then advances simulated time, calls MenuView methods
 * or clicks buttons, and checks visible panels, texts, background material values and the payloads
 * passed to the next scene. Several tests use Reset(true) or preset PlayerPrefs to act as a later
 * visit.
 */
using System.Collections.Generic;
using System.Linq;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// A listener placed in each World scene; it stores the last scene-change payload in a static
    /// field so a test can read it after the switch.
    /// </summary>
    public class Rec : MonoBehaviour, ITransitionEventListener { public static BaseTransitionPayload P; public void NotifySceneChangeEvent(SceneChangeEventType t, BaseTransitionPayload p) { P = p; } }

    /// <summary>
    /// Read only when the Menu2D factory runs, so setting it after Launch affects the next load of
    /// the menu.
    /// </summary>
    bool noNarrator;
    MenuView menu; Narrator narrator; Animation introAnim; ScrollRect catScroll; Transform arContent;
    GameObject intro, home, collection, timeline, continueText, navigation, collectors, postRoot;
    CanvasGroup terms, canvas2D, btnGroup, homeGroup; Image pageContainer, smallBadge, prevArrow, nextArrow; Image[] badges;
    Button homeBtn, switchBtn, prevBtn, nextBtn, enterBtn; Button[] catBtns; Text homeText, switchText, progress;
    MeshRenderer cylinder; MeshRenderer[] icebergs; PostProcessingBehaviour post;
    /// <summary>
    /// Filled by Assets and sorted by ListIndex, so cats[i] is the category whose listIndex is i;
    /// it must be cleared before a second Launch or it would hold six entries.
    /// </summary>
    readonly List<CollectibleCategory> cats = new List<CollectibleCategory>();

    /// <summary>
    /// A 1×1 sprite named n; tests compare sprite names to tell which image is shown.
    /// </summary>
    static Sprite Spr(string n) { var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); s.name = n; return s; }
    /// <summary>
    /// kv alternates field name and value, so Set(o, "a", 1, "b", 2) writes two fields; an
    /// odd-length list would index past the end.
    /// </summary>
    static void Set(object o, params object[] kv) { for (int i = 0; i < kv.Length; i += 2) Engine.SetField(o, (string)kv[i], kv[i + 1]); }
    /// <summary>
    /// Adds a RectTransform when the component did not bring one, then parents without keeping
    /// world position and sizes the rect to w×h.
    /// </summary>
    static T Ui<T>(string name, Transform parent, float w = 100, float h = 100) where T : Component
    {
        var go = new GameObject(name);
        var c = go.AddComponent<T>();
        if (!(go.transform is RectTransform)) go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return c;
    }

    // Three categories out of ListIndex order, two cards each (the first an AR card).
    void Assets()
    {
        // Created in the order 2, 0, 1 so the menu cannot rely on creation order; the sort at the
        // end restores listIndex order.
        foreach (int i in new[] { 2, 0, 1 })
        {
            var c = ScriptableObject.CreateInstance<CollectibleCategory>();
            c.name = "Cat" + i;
            var p = ScriptableObject.CreateInstance<PostProcessingProfile>();
            // Values grow with i so each category is distinguishable: category 1 has bloom
            // intensity 2, wave speed 2, iceberg opacity 0.25, and is the only one with caustics
            // noise.
            p.bloom.settings = new BloomModel.Settings { bloom = new BloomModel.BloomSettings { intensity = 1 + i } };
            Set(c, "listIndex", i, "sceneName", "World" + i, "completionBadge", Spr("badge" + i), "postProcessingProfile", p);
            Set(c.vfxData, "color", new Color(0.1f * i, 0.5f, 1f, 1f), "waveSpeed01", 1f + i, "iceBergOpacity", 0.25f * i, "caustics_UseNoise", i == 1);
            // Only category 2 is the default background, which is the look the home panel shows.
            c.defaultVfxBackground = i == 2;
            c.Collectibles = new List<CollectibleItem>();
            for (int k = 0; k < 2; k++)
            {
                var it = ScriptableObject.CreateInstance<CollectibleItem>();
                it.name = "Card" + i + k;
                var tex = new Texture2D(1, 1); tex.name = "img" + i + k;
                // Card i0 is the AR card of each category; only Card00 is the primary snap target.
                // Resources are registered under the card name, the same name Launch unlocks.
                Set(it, "image", tex, "isARCard", k == 0, "primarySnapTarget", i + k == 0);
                Engine.RegisterResource("Collectibles/Items/" + it.name, it);
                c.Collectibles.Add(it);
            }
            // One fitter holding both cards of the category, in order.
            c.categoryContentFitter = new[] { new CategoryContentFitter { CategoryContentData = c.Collectibles.Select(x => new CategoryContentData { CollectibleItem = x }).ToArray() } };
            Engine.RegisterResource("Collectibles/Collections/" + c.name, c);
            cats.Add(c);
        }
        cats.Sort((a, b) => a.ListIndex - b.ListIndex);
    }

    /// <summary>
    /// A category row 1000×500 with an inactive 200×300 item template; passing a null category
    /// gives the AR row used by CarousselView.
    /// </summary>
    static CategoryView Row(string name, Transform parent, CollectibleCategory c)
    {
        var v = Ui<CategoryView>(name, parent, 1000, 500);
        var tpl = Ui<CollectibleItemView2D>("Template", v.transform, 200, 300);
        Set(tpl, "image", tpl.gameObject.AddComponent<RawImage>());
        tpl.gameObject.SetActive(false);
        Set(v, "itemTemplate", tpl, "category", c);
        return v;
    }

    void Build()
    {
        // Everything inside the lambda is rebuilt on each load of Menu2D, so the fields point at
        // the newest menu.
        Engine.RegisterScene("Menu2D", () =>
        {
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            new GameObject("Transitions").AddComponent<SceneTransitionManager>();
            narrator = new GameObject("Narrator", typeof(Animator), typeof(AudioSource)).AddComponent<Narrator>();
            Set(narrator, "onScreenAnchor", new GameObject("On"), "offScreenAnchor", new GameObject("Off"));
            // Removes the narrator after it is wired, so the menu must cope without one.
            if (noNarrator) UnityEngine.Object.DestroyImmediate(narrator.gameObject);
            var vfx = new GameObject("Background").AddComponent<BackgroundVFX>();
            cylinder = new GameObject("Cylinder").AddComponent<MeshRenderer>();
            var ice = new GameObject("Icebergs");
            icebergs = new[] { Ui<MeshRenderer>("Ice0", ice.transform), Ui<MeshRenderer>("Ice1", ice.transform) };
            // The cylinder and both icebergs share one fresh shader so their material properties
            // can be read back.
            foreach (var r in icebergs.Append(cylinder)) r.sharedMaterial = new Material(Shader.Find("S"));
            post = new GameObject("Camera").AddComponent<PostProcessingBehaviour>();
            post.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            Set(vfx, "CylindarMeshRenderer", cylinder, "IceBergGroup", ice, "PostProcessingBehaviour", post);

            // A 1920×1080 root canvas; its size sets the 680×1080 AR card rows checked later.
            var root = Ui<Canvas>("Canvas", null, 1920, 1080).transform;
            // The AR card timeline is built (and hidden) by CarousselView before the menu starts.
            timeline = Ui<CanvasGroup>("Timeline", root).gameObject;
            var arScroll = Ui<ScrollRect>("ARScroll", timeline.transform, 1000, 500);
            var snap = arScroll.gameObject.AddComponent<ARCardScrollSnap>();
            arContent = Ui<RectTransform>("ARViewport", arScroll.transform, 1000, 500);
            Set(arScroll.gameObject.AddComponent<CarousselView>(), "categoryPrefab", Row("ARRow", arContent, null), "horizontalScrollRect", arScroll,
                "menu", timeline, "arCardScrollSnap", snap, "eraTextures", new Texture2D[0]);

            menu = root.gameObject.AddComponent<MenuView>();
            root.gameObject.AddComponent<AudioSource>();
            intro = Ui<CanvasGroup>("Intro", root).gameObject;
            introAnim = intro.AddComponent<Animation>();
            introAnim.AddClip(Engine.MakeAnimationClip("IntroAnim", 3f), "IntroAnim");
            continueText = Ui<Text>("Continue", intro.transform).gameObject;
            homeGroup = Ui<CanvasGroup>("Home", root);
            home = homeGroup.gameObject;
            catBtns = new Button[3]; badges = new Image[3];
            for (int i = 0; i < 3; i++) { catBtns[i] = Ui<Button>("CatBtn" + i, home.transform); badges[i] = Ui<Image>("Badge" + i, catBtns[i].transform); }
            var catItems = home.AddComponent<CategoryItemView>();
            Set(catItems, "menuView", menu, "categoryButtons", catBtns, "completionBadges", badges);
            smallBadge = Ui<Image>("SmallBadge", home.transform);
            collection = Ui<CanvasGroup>("Collection", root).gameObject;
            catScroll = Ui<ScrollRect>("CatScroll", collection.transform, 1000, 500);
            var content = Ui<RectTransform>("Pages", catScroll.transform, 3000, 500);
            // Three 1000-wide pages on a 3000-wide content with a left pivot, so a normalized
            // scroll of 0, 0.5 and 1 selects pages 0, 1 and 2.
            content.pivot = new Vector2(0, 0.5f); content.anchoredPosition = new Vector2(-500, 0);
            catScroll.content = content;
            for (int i = 0; i < 3; i++) Row("Page" + i, content, cats[i]);
            canvas2D = Ui<CanvasGroup>("Canvas2D", root);
            var buttonContainer = Ui<RectTransform>("Buttons2D", canvas2D.transform).gameObject;
            homeBtn = Ui<Image>("HomeBtn", buttonContainer.transform).gameObject.AddComponent<Button>(); homeText = Ui<Text>("T", homeBtn.transform);
            switchBtn = Ui<Image>("SwitchBtn", buttonContainer.transform).gameObject.AddComponent<Button>(); switchText = Ui<Text>("T", switchBtn.transform);
            collectors = Ui<RectTransform>("Collectors", canvas2D.transform).gameObject;
            btnGroup = Ui<CanvasGroup>("Navigation", canvas2D.transform);
            navigation = btnGroup.gameObject;
            prevBtn = Ui<Button>("Prev", navigation.transform); nextBtn = Ui<Button>("Next", navigation.transform);
            enterBtn = Ui<Button>("Enter", navigation.transform);
            prevArrow = prevBtn.gameObject.AddComponent<Image>(); nextArrow = nextBtn.gameObject.AddComponent<Image>();
            // Arrows start at different heights; the aspect-ratio test expects the left arrow to
            // end at 20, the right arrow's height, not its own 10.
            prevArrow.rectTransform.anchoredPosition = new Vector2(-100, 10); nextArrow.rectTransform.anchoredPosition = new Vector2(100, 20);
            Set(navigation.AddComponent<ArrowPositions>(), "RightArrow", nextArrow, "LeftArrow", prevArrow);
            progress = Ui<Text>("Progress", navigation.transform);
            var buttons = navigation.AddComponent<MenuButtonsView>();
            Set(buttons, "menuView", menu, "categoryScrollRect", catScroll, "canvasGroup", btnGroup, "previousButton", prevBtn, "nextButton", nextBtn,
                "enterButton", enterBtn, "progressText", progress);
            terms = Ui<CanvasGroup>("Terms", root);
            pageContainer = Ui<Image>("CompletedPage", root);
            // Wires the MenuView through its private fields: a 1 s startup delay, the 3 s intro
            // clip, a 4 s intro audio clip, each panel, the 2D buttons and their texts, and the
            // completed-page and badge objects.
            Set(menu, "videoStatupDelay", 1f, "menuButtonsView", buttons, "arCardScrollSnap", snap, "introAnimation", introAnim,
                "introAudioClip", AudioClip.Create("intro", 44100 * 4, 1, 44100, false),
                "IntroContainer", intro, "HomeMenuContainer", home, "CollectionMenuContainer", collection, "TimelineMenuContainer", timeline,
                "categoryScrollRect", catScroll, "arCardScrollRect", arScroll, "termsGroup", terms, "canvas2DGroup", canvas2D,
                "continueText", continueText, "Content", arContent, "CategoryItemViewContent", catItems,
                "ButtonContainerCanvas2D", buttonContainer, "CollectorsInfoContainer", collectors, "NavigationContainer", navigation,
                "homeButton", homeBtn, "homeButtonText", homeText, "switchButton", switchBtn, "switchButtonText", switchText,
                "CompletionBadgeClip", AudioClip.Create("ding", 44100, 1, 44100, false), "CompletionBadgeSprite", Spr("final"),
                "CompletedPageContainer", pageContainer, "CompletedPageSprite", Ui<Image>("PageSprite", pageContainer.transform),
                "CompletedBadgeSprite", smallBadge, "CompletedPageHeaderText", Ui<Text>("Header", pageContainer.transform),
                "CompletedPageAreaText", Ui<Text>("Area", pageContainer.transform), "TransitionScreen", Ui<Image>("Transition", root),
                "BadgeBackdropScreen", Ui<Image>("Backdrop", root));
            // On and off sprites for the three buttons, named after their field so the tests can
            // read which one is set.
            foreach (var n in new[] { "HomeSprite", "ARSprite", "CollectionsSprite" }) Set(menu, n + "On", Spr(n + "On"), n + "Off", Spr(n + "Off"));
        });
        // World0 to World2 build the same rig; a category's sceneName picks which one loads. The
        // rig has two cameras, the second inactive.
        for (int w = 0; w < 3; w++) Engine.RegisterScene("World" + w, () =>
        {
            // Reassigned on each World load, so it refers to the last world entered.
            postRoot = new GameObject("Rig", typeof(ApplyPostProcessSceneSwitch), typeof(Rec));
            for (int i = 0; i < 2; i++) Ui<PostProcessingBehaviour>("Cam" + i, postRoot.transform).gameObject.SetActive(i == 0);
        });
        // Empty target for GoToScanner.
        Engine.RegisterScene("ARScanner", () => { });
    }

    void Launch(params string[] unlocked)
    {
        // Unlocks are written before the scene loads, so the menu reads them at start.
        foreach (var n in unlocked) PlayerPrefs.SetInt(n, 1);
        Assets();
        Build();
        Engine.LoadScene("Menu2D");
        Engine.Step(0.05f);
    }

    void Home()
    {
        // Waits past the 3 s intro clip, continues, and lets the 0.6 s fade to the home panel
        // finish.
        Run(3.1f);
        menu.Continue();
        Run(0.6f);
    }

    static void Run(float t) => Engine.Run(t, 0.05f);
    static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    /// <summary>
    /// Runs 0.05 s steps until no scene transition is busy, bounded by the limit of 10 passed to
    /// RunUntil.
    /// </summary>
    static void Settle() => Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 10, 0.05f);
    /// <summary>
    /// The cylinder's current _Color, which the background tweens toward the selected category's
    /// color.
    /// </summary>
    Color Col => cylinder.material.GetColor("_Color");

    [Fact]
    public void FirstVisit_IntroNarratesAndContinueFadesToHome()
    {
        Engine.Reset();
        Launch();
        Assert.True(introAnim.isPlaying);
        // At 0.9 s the continue prompt is still hidden; by 2.15 s it shows and the narrator talks.
        Run(0.9f);
        Assert.False(continueText.activeSelf);
        Run(1.25f);
        Assert.True(continueText.activeSelf && narrator.GetIsTalking);
        // Called at 2.2 s, before the 3 s intro clip ends; 0.6 s later the intro is still up and
        // the narration continues.
        menu.Continue();
        Run(0.6f);
        Assert.True(intro.activeSelf && !home.activeSelf && narrator.GetIsTalking);
        Run(0.3f);
        // At 3.1 s Continue stops the narrator and the home panel fades in to full alpha.
        menu.Continue();
        Assert.False(narrator.GetIsTalking);
        Run(0.6f);
        Assert.True(!intro.activeSelf && home.activeSelf && homeGroup.alpha == 1f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SecondVisit_WithoutNarrator_ShowsTheContinuePrompt()
    {
        Engine.Reset();
        Launch();
        // The next menu load is built without a narrator; after the 1 s startup delay the prompt
        // must still appear.
        noNarrator = true;
        Engine.LoadScene("Menu2D");
        Run(1.1f);
        Assert.True(continueText.activeSelf);
    }

    [Fact]
    public void Panels_HomeCollectionTimelineAndTerms()
    {
        Engine.Reset();
        Launch();
        Home();
        menu.SwitchHomeMenu();
        Run(1f);
        // The collection panel starts on page 0, so the previous button is hidden and the
        // background takes category 0's color.
        Assert.True(collection.activeSelf && !home.activeSelf && navigation.activeSelf && !prevBtn.gameObject.activeSelf);
        Assert.Equal("COL•LECCIÓ HomeSpriteOn", homeText.text + " " + homeBtn.image.sprite.name);
        Assert.Equal(cats[0].vfxData.Color, Col);
        menu.SwitchMenu();
        Run(1f);
        Assert.True(timeline.activeSelf && !collection.activeSelf && !collectors.activeSelf && !navigation.activeSelf);
        Assert.Equal("CROMOS CollectionsSpriteOn", switchText.text + " " + switchBtn.image.sprite.name);
        // Opening the timeline lays out the AR rows at 680×1080.
        Assert.Equal(new Vector2(680, 1080), ((RectTransform)arContent.GetChild(0)).sizeDelta);
        menu.SwitchMenu();
        Run(1f);
        Assert.True(collection.activeSelf && !timeline.activeSelf && collectors.activeSelf);
        Assert.Equal("CROMOS DE RA/RV", switchText.text);
        menu.SwitchMenu();
        Run(1f);
        menu.SwitchHomeMenu();
        Run(1f);
        Assert.True(home.activeSelf && !timeline.activeSelf && !collection.activeSelf && collectors.activeSelf);
        Assert.Equal("CROMOS", homeText.text);
        // Back on home, the background returns to category 2, the default background category.
        Assert.Equal(cats[2].vfxData.Color, Col);
        menu.ShowTerms();
        Run(0.6f);
        Assert.False(canvas2D.gameObject.activeSelf);
        // Escape closes the terms panel and re-enables the 2D canvas and its raycasts.
        Engine.PressKey(KeyCode.Escape);
        Run(0.6f);
        Assert.True(!terms.gameObject.activeSelf && canvas2D.gameObject.activeSelf && canvas2D.blocksRaycasts);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GoToScanner_IgnoredWhileHomeFadesIn_ThenFadesMenuAudio()
    {
        Engine.Reset();
        Launch();
        Run(3.1f);
        menu.Continue();
        // Called during the home fade-in and ignored: the scene is still Menu2D 0.3 s later.
        menu.GoToScanner();
        Run(0.3f);
        Assert.Equal("Menu2D", Scene);
        Run(0.3f);
        var audio = menu.GetComponent<AudioSource>();
        // Once home is shown, the call mutes the menu audio within 0.5 s, then switches to
        // ARScanner.
        menu.GoToScanner();
        Engine.Step(0.5f);
        Assert.Equal(0f, audio.volume);
        Settle();
        Assert.Equal("ARScanner", Scene);
    }

    [Fact]
    public void Badges_PlayInListOrderThenFinalBadgeOnce()
    {
        Engine.Reset();
        // All six cards unlocked, so every category is complete and the final badge follows.
        Launch("Card00", "Card01", "Card10", "Card11", "Card20", "Card21");
        Home();
        var page = Engine.GetField<Image>(menu, "CompletedPageSprite");
        var shown = new List<string>();
        var buttonsOff = true;
        // Steps 18 s in 0.1 s frames, recording each distinct page sprite while the completed page
        // is up; category buttons must stay locked for the first 16 s.
        for (float t = 0; t < 18; t += 0.1f)
        {
            Engine.Step(0.1f);
            if (pageContainer.gameObject.activeSelf && !shown.Contains(page.sprite.name)) shown.Add(page.sprite.name);
            if (t < 16) buttonsOff &= !catBtns[0].interactable;
        }
        Assert.Equal(new[] { "badge0", "badge1", "badge2", "final" }, shown);
        Assert.True(buttonsOff && catBtns[0].interactable);
        Assert.True(cats.All(c => c.IsMarkedCompleted) && badges.All(b => b.gameObject.activeSelf));
        Assert.True(PlayerPrefs.GetInt("played_menu_badge_animation") == 1 && smallBadge.gameObject.activeSelf);
        // Keeps PlayerPrefs, so played_menu_badge_animation is set and the second visit shows the
        // badges without replaying the pages.
        Engine.Reset(true);
        cats.Clear();
        Launch();
        Home();
        Engine.Run(5f, 0.1f);
        Assert.False(pageContainer.gameObject.activeSelf);
        Assert.True(smallBadge.gameObject.activeSelf && catBtns[0].interactable);
        Assert.Equal(Vector3.one, badges[2].transform.localScale);
    }

    [Fact]
    public void Navigation_CategoryButtonPreviousAndEnterWorld()
    {
        Engine.Reset();
        Launch("Card00", "Card10");
        Home();
        // Category 1 is page 1 of 3, a normalized scroll of 1/(3-1) = 0.5.
        Engine.Click(catBtns[1]);
        Run(1f);
        Assert.True(collection.activeSelf && progress.text == "1/2");
        Assert.Equal(0.5f, catScroll.horizontalNormalizedPosition, 3);
        Assert.Equal(cats[1].vfxData.Color, Col);
        Engine.Click(prevBtn);
        Run(0.2f);
        // Raycasts on the navigation group are blocked while the scroll animates, and return once
        // it settles on page 0.
        Assert.False(btnGroup.blocksRaycasts);
        Run(1f);
        Assert.Equal(0f, catScroll.horizontalNormalizedPosition, 3);
        Assert.True(btnGroup.blocksRaycasts && !prevBtn.gameObject.activeSelf && nextBtn.gameObject.activeSelf);
        Run(0.6f);
        Assert.Equal(cats[0].vfxData.Color, Col);
        Engine.Click(enterBtn);
        // The payload names World0's 2D scene, category 0, the collection book and the category's
        // first card; both cameras, including the inactive one, get the category's profile.
        Settle();
        var p = Rec.P;
        Assert.Equal("World0", Scene);
        Assert.True(p.TargetSceneType == SceneType.GameScene2D && p.Category == cats[0] && p.CollectionLayout == ECollectionLayout.CollectionBook);
        Assert.Same(cats[0].Collectibles[0], p.Item);
        Assert.All(postRoot.GetComponentsInChildren<PostProcessingBehaviour>(true), b => Assert.Same(cats[0].PostProcessingProfile, b.profile));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(1400, 900, 590, -645)]
    [InlineData(1024, 768, 550, -570)]
    public void ArrowPositions_MoveOutwardByAspectRatio(int w, int h, float right, float left)
    {
        Engine.Reset();
        // The third argument is passed through as given.
        Engine.SetScreen(w, h, 400);
        Launch();
        Home();
        Assert.Equal(right, nextArrow.rectTransform.anchoredPosition.x, 0);
        Assert.Equal(left, prevArrow.rectTransform.anchoredPosition.x, 0);
        Assert.Equal(20f, prevArrow.rectTransform.anchoredPosition.y);
    }

    [Theory]
    [InlineData(ECollectionLayout.Home, -1, 0)]
    [InlineData(ECollectionLayout.CollectionBook, 2, 0)]
    [InlineData(ECollectionLayout.CollectionBook, -1, 1)]
    [InlineData(ECollectionLayout.Dinos, 2, 0)]
    [InlineData(ECollectionLayout.Oceans, 1, 0)]
    public void ComingBack_ShowsThePayloadLayout(ECollectionLayout layout, int category, int recent)
    {
        Engine.Reset();
        Launch("Card00", "Card10", "Card20");
        Home();
        Engine.Click(enterBtn);
        Settle();
        // The menu reads this index when a payload opens the collection book without a category.
        PlayerPrefs.SetInt("most_recent_unlocked_card_category_index", recent);
        var cat = category < 0 ? null : cats[category];
        SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload { TargetSceneType = SceneType.Menu2D, CollectionLayout = layout, Category = cat, Item = cat?.Collectibles[0] });
        Settle();
        Run(1f);
        Assert.False(intro.activeSelf || introAnim.isPlaying || narrator.enabled);
        Assert.Equal(layout == ECollectionLayout.Home, home.activeSelf);
        Assert.Equal(layout == ECollectionLayout.CollectionBook, collection.activeSelf);
        // The timeline opens for Dinos and later layouts, which relies on the enum's order.
        Assert.Equal(layout >= ECollectionLayout.Dinos, timeline.activeSelf);
        Assert.Equal((cat ?? cats[0]).vfxData.Color, Col);
        if (layout == ECollectionLayout.CollectionBook)
        {
            // With no category, the recent index picks the page (1 gives 0.5) and is reset to -1;
            // with a category it picks the page and the stored index stays 0.
            Assert.Equal((category < 0 ? recent : category) / 2f, catScroll.horizontalNormalizedPosition, 3);
            Assert.Equal(category < 0 ? -1 : 0, PlayerPrefs.GetInt("most_recent_unlocked_card_category_index"));
        }
        if (layout >= ECollectionLayout.Dinos)
            Assert.Same(cat.Collectibles[0], Engine.GetField<ARCardScrollSnap>(menu, "arCardScrollSnap").GetFocusedCollectibleItem());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BackgroundVFX_TweensCategoryLookAndEasesBloomOnACopy()
    {
        Engine.Reset();
        Launch();
        Home();
        Engine.Click(catBtns[1]);
        // The caustics flag switches at once while the color is still mid-tween and the bloom is
        // eased between 0.5 and 1.
        Engine.RunUntil(() => cylinder.material.GetInt("_Caustics_UseNoise") == 1, 2, 0.05f);
        Engine.Step(0.05f);
        Assert.NotEqual(cats[1].vfxData.Color, Col);
        Assert.InRange(post.profile.bloom.settings.bloom.intensity, 0.5f, 1f);
        Run(0.6f);
        Assert.Equal(cats[1].vfxData.Color, Col);
        // After 0.6 s category 1's values are in place: wave speed 2 and iceberg opacity 0.25.
        Assert.Equal(2f, cylinder.material.GetFloat("_Wavespeed01"));
        Assert.All(icebergs, r => Assert.Equal(0.25f, r.material.GetFloat("_Opacity")));
        Run(3f);
        Assert.Equal(2f, post.profile.bloom.settings.bloom.intensity, 1);
        // Bloom reaches the category's intensity of 2 on a copy, so the category's profile asset
        // is not the one changed.
        Assert.NotSame(cats[1].PostProcessingProfile, post.profile);
    }
}
