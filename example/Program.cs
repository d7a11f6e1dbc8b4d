// The start: does the Unity player's part for the app's first scenes. It registers "Intro" and "Menu2D"
// (built from the game's components with the values their scene files hold, blank placeholders for art
// and sound) and the collectibles under Resources, starts "Intro", runs frames, taps as a user would,
// and prints what the game's code did at each step.
using System;
using System.Linq;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Time advanced per simulated frame; at 1/30 s, a 10 s limit in RunUntil spans about 300
    /// frames.
    /// </summary>
    private const float Frame = 1f / 30f;

    /// <summary>
    /// BuildIntro and BuildMenu set these when Engine loads their scene, so Play reads each one
    /// only after the matching LoadScene or click has run.
    /// </summary>
    private static CanvasGroup loadScreen;
    private static CanvasGroup continueScreen;
    private static Button continueButton;
    private static MenuView menuView;
    private static Animation menuIntro;
    private static Button menuContinueButton;
    private static GameObject homeMenu;
    private static Button[] categoryButtons;

    /// <summary>
    /// Returns 0 when every step passes, and 1 after printing the first failure, whether it came
    /// from Expect or from the game's code.
    /// </summary>
    public static int Main()
    {
        try
        {
            Play();
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("FAILED: " + e.Message);
            return 1;
        }
    }

    private static void Play()
    {
        // Must run before any scene loads, since CategoryItemView and CardUnlocker find categories
        // through Resources.LoadAll on the path registered here.
        RegisterCollectibles();
        Engine.RegisterScene("Intro", BuildIntro);
        // The names must match the scenes' names; Menu2D is also a SceneType value, and the
        // transition manager loads scenes by that value's name.
        Engine.RegisterScene("Menu2D", BuildMenu);

        Engine.LoadScene("Intro");
        Expect(SceneManager.GetActiveScene().name == "Intro", "the Intro scene did not load");
        Console.WriteLine("scene loaded: Intro");

        // GenericPerformanceBenchmark reports only after frameCount Updates, 60 by default, so
        // this wait spans at least 60 frames.
        Expect(Engine.RunUntil(() => !loadScreen.gameObject.activeSelf, 10f, Frame), "the benchmark never hid the load screen");
        Console.WriteLine("benchmark done: average frame time " + DevicePerformanceIndicator.AverageFrameRenderTime.ToString("0.0")
            + " ms (runs stored: " + PlayerPrefs.GetInt("PerfBench_Count") + "), load screen hidden at " + Time.time.ToString("0.00") + " s");

        // BuildIntro creates the button non-interactable, so this waits for the game's own code to
        // enable it.
        Expect(Engine.RunUntil(() => continueButton.interactable, 3f, Frame), "the continue button never turned interactable");
        Console.WriteLine("continue button interactable at " + Time.time.ToString("0.00") + " s");

        Engine.Click(continueButton);
        Expect(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Menu2D", 1f, Frame), "continue did not load Menu2D");
        // The printed alpha shows that the intro canvas still exists after the scene switch.
        Console.WriteLine("scene loaded: Menu2D (intro continue screen kept, fading: alpha " + continueScreen.alpha.ToString("0.00") + ")");

        // One frame lets the new scene's components run before the animation is checked.
        Engine.Step(Frame);
        Expect(menuIntro.isPlaying, "the menu's intro animation is not playing");
        Console.WriteLine("menu intro playing");
        // A destroyed Unity object tests as false, so !continueScreen holds once the kept intro
        // canvas is destroyed; the intro clip lasts 2 s.
        Expect(Engine.RunUntil(() => !menuIntro.isPlaying && !continueScreen, 10f, Frame), "the menu's intro never ended");
        Console.WriteLine("menu intro ended, intro continue screen destroyed");

        Engine.Click(menuContinueButton);
        // The alpha is compared exactly, so the fade must end at exactly 1.
        Expect(Engine.RunUntil(() => homeMenu.activeSelf && homeMenu.GetComponent<CanvasGroup>().alpha == 1f, 2f, Frame), "the home menu did not show");
        // Initialize activates a button only where a category exists at its index; with the two
        // registered categories, both buttons count and the total is 2.
        Console.WriteLine("menu layout shown: " + menuView.GetActiveLayout() + " with "
            + categoryButtons.Count(b => b.gameObject.activeSelf) + " category buttons");

        // Checked last, so errors that game code logged without throwing still fail the run.
        Expect(Engine.Errors.Count == 0, "errors were logged: " + string.Join(" | ", Engine.Errors));
    }

    /// <summary>
    /// Throws with the reason, which Main prints after FAILED.
    /// </summary>
    private static void Expect(bool condition, string reason)
    {
        if (!condition)
        {
            throw new Exception(reason);
        }
    }

    // ---------------------------------------------------------------- Resources

    private static void RegisterCollectibles()
    {
        // Builds two categories with ListIndex 0 and 1, each holding two cards.
        string[] names = { "Dinos", "Oceans" };
        for (int c = 0; c < names.Length; c++)
        {
            var category = ScriptableObject.CreateInstance<CollectibleCategory>();
            category.name = names[c];
            // Private serialized fields that have no setter are written through Engine.SetField.
            Engine.SetField(category, "sceneName", names[c]);
            Engine.SetField(category, "listIndex", c);
            // Only the first category supplies the home menu's background.
            category.defaultVfxBackground = c == 0;
            for (int i = 1; i <= 2; i++)
            {
                var item = ScriptableObject.CreateInstance<CollectibleItem>();
                // Names must be unique, because IsUnlocked and IsMarkedCompleted key PlayerPrefs
                // by the asset's name.
                item.name = names[c] + "Card" + i;
                // c * 2 + i numbers the cards 1 and 2 for Dinos, and 3 and 4 for Oceans.
                Engine.SetField(item, "cardNumber", c * 2 + i);
                category.Collectibles.Add(item);
                // These paths match the folders that CollectibleItem and CollectibleCategory load
                // from.
                Engine.RegisterResource("Collectibles/Items/" + item.name, item);
            }
            Engine.RegisterResource("Collectibles/Collections/" + names[c], category);
        }
    }

    // ---------------------------------------------------------------- scenes

    private static void BuildIntro()
    {
        new GameObject("EventSystem", typeof(EventSystem));

        var performance = new GameObject("DevicePerformance").AddComponent<DevicePerformanceIndicator>();
        // The benchmark sits under the indicator, and the indicator is handed to IntroView below.
        Add<GenericPerformanceBenchmark>("Benchmark", performance.transform);

        // The continue screen is the intro canvas itself, so it and its ambience survive the load.
        var canvas = new GameObject("IntroCanvas", typeof(Canvas));
        continueScreen = canvas.AddComponent<CanvasGroup>();
        var launcher = canvas.AddComponent<ExternalAppLauncher>();
        Engine.SetField(launcher, "androidStoreUrl", "market://details?id=companion");
        Engine.SetField(launcher, "iosStoreUrl", "itms-apps://apps.apple.com/app/companion");

        var ambience = Add<AudioSource>("Ambience", canvas.transform);
        // 44100 * 60 samples at 44100 Hz in 2 channels make a 60 s clip.
        ambience.clip = AudioClip.Create("ambience", 44100 * 60, 2, 44100, false);

        loadScreen = Add<CanvasGroup>("LoadScreen", canvas.transform);
        var progress = Add<ProgressBarView>("ProgressBar", loadScreen.transform);
        Engine.SetField(progress, "bar", Add<Image>("Bar", progress.transform));

        continueButton = Add<Button>("ContinueButton", canvas.transform);
        // Starts disabled with its text hidden, and Play waits for the intro to enable it.
        continueButton.interactable = false;
        var continueText = Add<Text>("ContinueText", continueButton.transform);
        continueText.gameObject.SetActive(false);
        // ButtonAnimated requires a Button, so AddComponent adds one to this object as well.
        var otherApp = Add<ButtonAnimated>("CompanionAppButton", canvas.transform);

        var intro = canvas.AddComponent<IntroView>();
        Engine.SetField(intro, "loadScreen", loadScreen);
        Engine.SetField(intro, "continueScreen", continueScreen);
        Engine.SetField(intro, "continueButton", continueButton);
        Engine.SetField(intro, "continueText", continueText);
        Engine.SetField(intro, "otherAppButton", otherApp);
        Engine.SetField(intro, "performanceBenchmark", performance);
    }

    private static void BuildMenu()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("SceneTransitionManager", typeof(SceneTransitionManager));

        new GameObject("Narrator", typeof(Animator), typeof(AudioSource)).AddComponent<Narrator>();

        var background = new GameObject("BackgroundVFX").AddComponent<BackgroundVFX>();
        var post = background.gameObject.AddComponent<PostProcessingBehaviour>();
        // The behaviour gets an empty profile created at run time.
        post.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        Engine.SetField(background, "PostProcessingBehaviour", post);
        Engine.SetField(background, "IceBergGroup", new GameObject("IceBergs"));

        var canvas = new GameObject("Canvas2D", typeof(Canvas)).transform;
        menuView = canvas.gameObject.AddComponent<MenuView>();

        var introContainer = Add<CanvasGroup>("IntroContainer", canvas);
        menuIntro = introContainer.gameObject.AddComponent<Animation>();
        // This 2 s clip is what Play waits on after the switch.
        menuIntro.AddClip(Engine.MakeAnimationClip("MenuIntro", 2f), "MenuIntro");
        menuContinueButton = Add<Button>("ContinueButton", introContainer.transform);
        // Wired here so the tap in Play reaches MenuView.Continue.
        menuContinueButton.onClick.AddListener(menuView.Continue);
        var continueText = Add<Text>("ContinueText", menuContinueButton.transform);

        homeMenu = Add<CanvasGroup>("HomeMenuContainer", canvas).gameObject;
        var categoryItems = Add<CategoryItemView>("Categories", homeMenu.transform);
        // Two buttons for the two registered categories; Initialize hides any button beyond the
        // loaded categories.
        categoryButtons = new[] { Add<Button>("Category0", categoryItems.transform), Add<Button>("Category1", categoryItems.transform) };
        Engine.SetField(categoryItems, "menuView", menuView);
        Engine.SetField(categoryItems, "categoryButtons", categoryButtons);
        // One badge per button, placed under it; Initialize reads completionBadges[i] for every
        // button index, so this array cannot be shorter.
        Engine.SetField(categoryItems, "completionBadges", categoryButtons.Select(b => Add<Image>("Badge", b.transform)).ToArray());

        var collectionMenu = Add<CanvasGroup>("CollectionMenuContainer", canvas);
        var buttons = Add<MenuButtonsView>("MenuButtons", collectionMenu.transform);
        Engine.SetField(buttons, "menuView", menuView);
        Engine.SetField(buttons, "previousButton", Add<Button>("Previous", buttons.transform));
        Engine.SetField(buttons, "nextButton", Add<Button>("Next", buttons.transform));
        Engine.SetField(buttons, "enterButton", Add<Button>("Enter", buttons.transform));

        Engine.SetField(menuView, "introAnimation", menuIntro);
        // 44100 * 3 samples at 44100 Hz in one channel make a 3 s clip.
        Engine.SetField(menuView, "introAudioClip", AudioClip.Create("narration", 44100 * 3, 1, 44100, false));
        Engine.SetField(menuView, "IntroContainer", introContainer.gameObject);
        Engine.SetField(menuView, "continueText", continueText.gameObject);
        Engine.SetField(menuView, "HomeMenuContainer", homeMenu);
        Engine.SetField(menuView, "CategoryItemViewContent", categoryItems);
        Engine.SetField(menuView, "CollectionMenuContainer", collectionMenu.gameObject);
        Engine.SetField(menuView, "menuButtonsView", buttons);
        Engine.SetField(menuView, "TimelineMenuContainer", Add<CanvasGroup>("TimelineMenuContainer", canvas).gameObject);
        Engine.SetField(menuView, "termsGroup", Add<CanvasGroup>("Terms", canvas));
        Engine.SetField(menuView, "canvas2DGroup", Add<CanvasGroup>("ButtonsCanvas2D", canvas));
        // Left without a parent, unlike the other menu objects.
        Engine.SetField(menuView, "ButtonContainerCanvas2D", new GameObject("ButtonContainer"));
        Engine.SetField(menuView, "CompletedPageContainer", Add<Image>("CompletedPage", canvas));
        Engine.SetField(menuView, "CompletedBadgeSprite", Add<Image>("CompletedBadge", canvas));
    }

    /// <summary>
    /// Creates a GameObject with the given name under parent and returns the T added to it;
    /// SetParent keeps its world position.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }
}
