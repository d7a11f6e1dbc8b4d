/*
 * Checks the scene transition manager end to end: covered and uncovered switches, rejection while
 * busy, scene-type lookup by name, and a video transition that plays in an intermediate scene.
 * Scene registers each scene with its own manager, handler linkage and named Rec listeners. Start
 * loads the first scene, and Switch starts a transition while keeping its payload in sent. Each
 * Rec writes one line for every event it receives, so Expect can state which events each listener
 * should see and in what order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static CYTELIX.SceneTransitions.SceneType;

public class SceneTransitionTests
{
    public class Rec : MonoBehaviour, ITransitionEventListener
    {
        public static List<string> Log = new List<string>();

        /// <summary>
        /// The name chooses the behaviour: a name starting with ddol survives scene loads, ddolReg
        /// also registers with the dispatcher, and thrower throws after logging.
        /// </summary>
        void Awake()
        {
            if (name.StartsWith("ddol")) DontDestroyOnLoad(gameObject);
            if (name == "ddolReg") SceneTransitionEventDispatcher.RegisterDontDestroyOnLoadListener(this);
        }

        public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload p)
        {
            // The ! marks a payload other than the one last switched to; :idle marks the manager
            // reporting that it is not busy.
            Log.Add(name + ":" + type + (p == sent ? "" : "!") + (SceneTransitionManager.IsBusy ? "" : ":idle"));
            if (name == "thrower") throw new InvalidOperationException("boom");
        }
    }

    /// <summary>
    /// Tests restore the first payload here after a Switch that should be ignored, so any listener
    /// that received the ignored payload would log a !.
    /// </summary>
    static BaseTransitionPayload sent;
    /// <summary>
    /// Event names in the order a full covered switch raises them; Expect refers to them by index.
    /// </summary>
    static readonly string[] Events = { "BeforeFadeOut", "OverlayOpaqueIn", "BeforeSceneLoad", "AfterSceneLoad", "AfterSaveDataRestored", "BeforeFadeIn", "OverlayOpaqueOut", "AfterFadeIn" };

    static string[] Expect(string who, params int[] events)
    {
        // Only AfterFadeIn, index 7, expects :idle, because the manager is still busy during every
        // earlier event; Expect("new", 3, 7) gives new:AfterSceneLoad and new:AfterFadeIn:idle.
        return events.Select(i => who + ":" + Events[i] + (i == 7 ? ":idle" : "")).ToArray();
    }

    static CanvasGroup Group(GameObject parent)
    {
        var g = new GameObject("g").AddComponent<CanvasGroup>();
        g.transform.SetParent(parent.transform);
        return g;
    }

    /// <summary>
    /// Builds a transition prefab whose group and loader are two child canvas groups.
    /// </summary>
    static BaseSceneTransition BasicCover()
    {
        return Engine.MakePrefab("Cover", go =>
        {
            var t = go.AddComponent<BasicSceneTransition>();
            Engine.SetField(t, "group", Group(go));
            Engine.SetField(t, "loader", Group(go));
        }).GetComponent<BaseSceneTransition>();
    }

    static SceneTransitionLinkage Link(SceneType from, SceneType to, BaseSceneTransition cover)
    {
        return new SceneTransitionLinkage { Current = from, Target = to, ResourceTransitionPrefab = cover };
    }

    // Every scene holds a manager, as each scene file of the game does; links are its handler's linkage.
    static void Scene(string name, SceneTransitionLinkage[] links, params string[] listeners)
    {
        Engine.RegisterScene(name, () =>
        {
            var manager = new GameObject("Manager").AddComponent<SceneTransitionManager>();
            // A null linkage becomes an empty array, so that scene's handler has no link for any
            // switch.
            Engine.SetField(manager.GetComponent<SceneTransitionHandler>(), "linkage", links ?? new SceneTransitionLinkage[0]);
            foreach (string n in listeners) new GameObject(n).AddComponent<Rec>();
        });
    }

    static void Switch(SceneType target, string custom = null)
    {
        SceneTransitionManager.Instance.SwitchScenes(sent = new BaseTransitionPayload { TargetSceneType = target, CustomSceneName = custom });
    }

    static void Start(string first)
    {
        Rec.Log.Clear();
        Engine.LoadScene(first);
        // One step lets Awake and Start run before a test switches.
        Engine.Step(0.05f);
    }

    static bool CoverShown()
    {
        return UnityEngine.Object.FindObjectOfType<BaseSceneTransition>() != null;
    }

    [Fact]
    public void SwitchScenes_CoversTheLoadAndNotifiesEveryListenerOnceInOrder()
    {
        Engine.Reset();
        // Menu2D holds one listener that throws, one that is unloaded with the scene, and two that
        // are kept across loads, one of them registered with the dispatcher.
        Scene("Menu2D", new[] { Link(Menu2D, ARScanner, BasicCover()) }, "thrower", "old", "ddol", "ddolReg");
        Scene("ARScanner", null, "new");
        Start("Menu2D");
        SceneTransitionManager first = SceneTransitionManager.Instance;

        Switch(ARScanner);
        // The manager becomes busy and the cover appears within the call itself, before any frame
        // runs.
        Assert.True(SceneTransitionManager.IsBusy);
        Assert.True(CoverShown());
        Assert.True(Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 10, 0.05f));

        Assert.Equal("ARScanner", SceneManager.GetActiveScene().name);
        Assert.False(CoverShown());
        // The first manager is kept and the one ARScanner brings is removed, leaving exactly one.
        Assert.Same(first, SceneTransitionManager.Instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SceneTransitionManager>());
        // Both kept listeners see all eight events. The two in Menu2D stop after BeforeSceneLoad,
        // when their scene goes, and the new scene's listener starts at AfterSceneLoad.
        Assert.Equal(Expect("ddol", 0, 1, 2, 3, 4, 5, 6, 7), Rec.Log.Where(l => l.StartsWith("ddol:")));
        Assert.Equal(Expect("ddolReg", 0, 1, 2, 3, 4, 5, 6, 7), Rec.Log.Where(l => l.StartsWith("ddolReg:")));
        Assert.Equal(Expect("old", 0, 1, 2), Rec.Log.Where(l => l.StartsWith("old:")));
        Assert.Equal(Expect("thrower", 0, 1, 2), Rec.Log.Where(l => l.StartsWith("thrower:")));
        Assert.Equal(Expect("new", 3, 4, 5, 6, 7), Rec.Log.Where(l => l.StartsWith("new:")));
        // thrower's exception is logged once for each of its three events and does not stop
        // delivery to the others.
        Assert.Equal(3, Engine.Errors.Count(e => e.Contains("boom")));
    }

    [Fact]
    public void SwitchScenes_WhileBusy_IsIgnored()
    {
        Engine.Reset();
        Scene("Menu2D", new[] { Link(Menu2D, ARScanner, BasicCover()), Link(Menu2D, GameScene2D, BasicCover()) });
        Scene("ARScanner", null, "new");
        Scene("GameScene2D", null, "wrong");
        Start("Menu2D");

        Switch(ARScanner);
        BaseTransitionPayload firstPayload = sent;
        Engine.Step(0.05f);
        // Ignored because the first switch is still running; restoring sent makes any delivery of
        // the GameScene2D payload show up as a !.
        Switch(GameScene2D);
        sent = firstPayload;
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "ARScanner", 10, 0.05f));
        // A second attempt, after ARScanner is active but before the fade-in ends, is ignored as
        // well.
        Switch(GameScene2D);
        sent = firstPayload;
        Assert.True(Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 10, 0.05f));
        Engine.Run(1, 0.05f);

        Assert.Equal("ARScanner", SceneManager.GetActiveScene().name);
        // Only the ARScanner listener has logged, always with the first payload; the GameScene2D
        // scene and its listener were never loaded.
        Assert.Equal(Expect("new", 3, 4, 5, 6, 7), Rec.Log);
    }

    [Fact]
    public void SwitchScenes_WithoutLinkage_SwitchesUncoveredAndWarns()
    {
        Engine.Reset();
        var warnings = new List<string>();
        Application.logMessageReceived += (text, trace, type) => { if (type == LogType.Warning) warnings.Add(text); };
        Scene("Menu2D", new[] { Link(Menu2D, ARScanner, BasicCover()) }, "ddol");
        Scene("GameScene2D", null);
        Start("Menu2D");

        Switch(GameScene2D);
        bool covered = false;
        // covered records whether a cover appeared on any frame of the switch.
        Assert.True(Engine.RunUntil(() => { covered |= CoverShown(); return !SceneTransitionManager.IsBusy; }, 10, 0.05f));

        Assert.False(covered);
        Assert.Equal("GameScene2D", SceneManager.GetActiveScene().name);
        Assert.Contains(warnings, w => w.Contains("Unable to find link") && w.Contains("GameScene2D"));
        // An uncovered switch raises six events and skips the overlay events 1 and 6.
        Assert.Equal(Expect("ddol", 0, 2, 3, 4, 5, 7), Rec.Log);
    }

    [Fact]
    public void CurrentSceneType_FollowsTheLoadedSceneName_IgnoringCase()
    {
        Engine.Reset();
        Scene("menu2d", new[] { Link(Menu2D, GameScene2D, BasicCover()), Link(ARScanner, Menu2D, BasicCover()) });
        Scene("arSCANNER", null);
        Scene("Menu2D", null);
        // The scene is named menu2d, yet it must be matched to Menu2D to find the link to
        // GameScene2D.
        Start("menu2d");

        // The target type is GameScene2D but the scene loaded is arSCANNER; the cover on the next
        // switch shows the current type is then read as ARScanner, which matches the ARScanner to
        // Menu2D link.
        Switch(GameScene2D, "arSCANNER");
        Assert.True(CoverShown());
        Assert.True(Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 10, 0.05f));
        Switch(Menu2D);
        Assert.True(CoverShown());
        Assert.True(Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 10, 0.05f));

        Assert.Equal("Menu2D", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Builds the video transition prefab with a movie child; the length written into the player
    /// sets the clip's duration, and the next test uses 0 for a video that fails to load.
    /// </summary>
    static BaseSceneTransition VideoCover(float length)
    {
        return Engine.MakePrefab("Video", go =>
        {
            var t = go.AddComponent<ARScannerSceneTransition>();
            var movie = new GameObject("movie", typeof(AudioSource), typeof(RawImage), typeof(MediaPlayerCtrl));
            movie.transform.SetParent(go.transform);
            Engine.SetField(movie.GetComponent<MediaPlayerCtrl>(), "m_fLength", length);
            Engine.SetField(t, "group", Group(go));
            Engine.SetField(t, "loadContainer", Group(go));
            Engine.SetField(t, "movieController", movie.GetComponent<MediaPlayerCtrl>());
        }).GetComponent<BaseSceneTransition>();
    }

    [Fact]
    public void VideoTransition_VideoFailsToLoad_StillLoadsTheTarget()
    {
        Engine.Reset();
        Scene("Menu2D", new[] { Link(Menu2D, ARScanner, VideoCover(0f)) });
        // TransitionScene is the intermediate scene the video plays in.
        Scene("TransitionScene", null);
        Scene("ARScanner", null);
        Start("Menu2D");

        Switch(ARScanner);
        Assert.True(Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 10, 0.05f));
        Assert.Equal("ARScanner", SceneManager.GetActiveScene().name);
        Assert.False(CoverShown());
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false, 2.0f, 2.8f)]
    [InlineData(true, 0.3f, 0.8f)]
    public void VideoTransition_PlaysUntilEndOrTap_ThenLoadsTheTarget(bool tap, float minPlay, float maxPlay)
    {
        Engine.Reset();
        Scene("Menu2D", new[] { Link(Menu2D, ARScanner, VideoCover(3f)) }, "old");
        Scene("TransitionScene", null, "mid");
        Scene("ARScanner", null, "new");
        Start("Menu2D");

        Switch(ARScanner);
        var video = UnityEngine.Object.FindObjectOfType<ARScannerSceneTransition>();
        var group = Engine.GetField<CanvasGroup>(video, "group");
        var loader = Engine.GetField<CanvasGroup>(video, "loadContainer");
        var player = video.GetComponentInChildren<MediaPlayerCtrl>(true);
        var image = player.GetComponent<RawImage>();
        // Playback starts in TransitionScene with the cover fully opaque; after 1 s the video
        // image has faded in and the loader is still hidden.
        Assert.True(Engine.RunUntil(() => player.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, 5, 0.05f));
        Assert.Equal("TransitionScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, group.alpha);
        Engine.Run(1, 0.05f);
        Assert.Equal(1f, image.color.a, 3);
        Assert.False(loader.gameObject.activeSelf);

        if (tap)
        {
            Engine.MouseDown(Vector2.zero);
            Engine.MouseUp(Vector2.zero);
        }
        // Timed from here, about 1 s into the 3 s video: untouched it ends 2 to 2.8 s later, while
        // a tap ends it within 0.3 to 0.8 s.
        float start = Time.time;
        Assert.True(Engine.RunUntil(() => player == null, 5, 0.05f));
        Assert.InRange(Time.time - start, minPlay, maxPlay);
        // The RawImage on the same object outlives the player, so only the player component is
        // removed.
        Assert.True(image != null);
        // The loader appears while TransitionScene is still active, before the target loads.
        Assert.True(Engine.RunUntil(() => loader.gameObject.activeSelf, 2, 0.05f));
        Assert.Equal("TransitionScene", SceneManager.GetActiveScene().name);
        Assert.True(Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 5, 0.05f));

        Assert.Equal("ARScanner", SceneManager.GetActiveScene().name);
        Assert.True(video == null);
        // Menu2D's listener sees only the first two events, TransitionScene's sees
        // BeforeSceneLoad, and ARScanner's sees the rest, so TransitionScene is loaded between
        // OverlayOpaqueIn and BeforeSceneLoad.
        Assert.Equal(Expect("old", 0, 1).Concat(Expect("mid", 2)).Concat(Expect("new", 3, 4, 5, 6, 7)), Rec.Log);
        Assert.Empty(Engine.Errors);
    }
}
