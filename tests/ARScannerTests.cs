/*
 * Exercises the AR scanner scene end to end. Each test resets Engine and builds a scene through
 * Scene, which registers and loads it with an EventSystem. It then drives frames with Engine.Step
 * or Run, feeds tracking, gyroscope and touch input through Engine, and asserts on object state,
 * PlayerPrefs and Engine.Errors. BuildScanner wires image targets to CollectibleItem assets
 * registered as resources, and fills the fields that Borders, Creature and See read. BuildCamera
 * and Pose drive ARGyroCamera and ARRotateBySwipe, and the last tests build small scenes of their
 * own for ARUICamera, TagUnlocker, UITutorialFade and VuforiaErrorPopupView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Vuforia;
using Xunit;

public class ARScannerTests
{
    /// <summary>
    /// Records each world event as "Type:senderName", so tests can compare the dispatched ARActor
    /// events as plain strings.
    /// </summary>
    private class Listener : MonoBehaviour, IWorldEventListener
    {
        public List<string> Got = new List<string>();
        public void NotifyWorldEvent(WorldEventType type, MonoBehaviour sender, object arg) { Got.Add(type + ":" + sender.name); }
    }

    private CollectibleItem[] items;
    private ImageTargetBehaviour[] targets;
    private ARTarget frame;
    private RectTransform icon;
    private CollectibleUnlockAnimator animator;
    private CardUnlocker unlocker;
    private Listener listener;

    /// <summary>
    /// Every object gets a RectTransform plus the given types and is parented without keeping its
    /// world position. Passing T among the types makes GetComponent return it, so no second T is
    /// added.
    /// </summary>
    private static T Add<T>(string name, Transform parent, params Type[] types) where T : Component
    {
        var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        if (parent != null) go.transform.SetParent(parent, false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Frames are 0.05 s long unless dt is given.
    /// </summary>
    private static void Run(float seconds, float dt = 0.05f) { Engine.Run(seconds, dt); }
    /// <summary>
    /// The arguments alternate between field name and value, so Set(frame, "icon", icon,
    /// "displayTargetDelay", 1f) sets two fields; the count must be even.
    /// </summary>
    private static void Set(object o, params object[] nv) { for (int i = 0; i < nv.Length; i += 2) Engine.SetField(o, (string)nv[i], nv[i + 1]); }

    /// <summary>
    /// The EventSystem is created inside the builder, before build runs, so every scene loaded here
    /// has one, and the scene is loaded at once under the one name "ARScanner".
    /// </summary>
    private static void Scene(Action build)
    {
        Engine.RegisterScene("ARScanner", () =>
        {
            new GameObject("EventSystem", typeof(EventSystem));
            build();
        });
        Engine.LoadScene("ARScanner");
    }

    // The ARScanner scene: image targets with creatures, the ARTarget frame, the card unlocker and its animator, the tutorial.
    private void BuildScanner(params string[] names)
    {
        // Two categories are registered under the "Oceans" and "Dinos" resource paths with
        // listIndex 3 and 1; the items are added only to the first.
        var cat = ScriptableObject.CreateInstance<CollectibleCategory>();
        var other = ScriptableObject.CreateInstance<CollectibleCategory>();
        Set(cat, "listIndex", 3);
        Set(other, "listIndex", 1);
        Engine.RegisterResource("Collectibles/Collections/Oceans", cat);
        Engine.RegisterResource("Collectibles/Collections/Dinos", other);
        // Each item's image texture is named after the card, e.g. "Card1" gives "Card1Image", the
        // value the first test reads back from PlayerPrefs.
        items = names.Select(n =>
        {
            var item = ScriptableObject.CreateInstance<CollectibleItem>();
            Set(item, "image", new Texture2D(1, 1) { name = n + "Image" });
            Engine.RegisterResource("Collectibles/Items/" + n, item);
            cat.Collectibles.Add(item);
            return item;
        }).ToArray();
        Scene(() =>
        {
            var canvas = Add<Canvas>("Canvas", null, typeof(Canvas)).transform;
            frame = Add<ARTarget>("ARTarget", canvas);
            // Two border children sit at (-300,300) and (300,-300), which Borders() reads back to
            // see the frame slide away and return.
            foreach (var d in new[] { new Vector3(-300, 300, 0), new Vector3(300, -300, 0) })
                Add<Image>("Border", frame.transform, typeof(Image)).transform.localPosition = d;
            icon = Add<RectTransform>("Icon", canvas, typeof(Image));
            // The reveal waits 1 s, and the curve is linear from 0 to 1 with tangents of 1.
            Set(frame, "icon", icon, "displayTargetDelay", 1f, "animationCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));

            animator = Add<CollectibleUnlockAnimator>("Unlock", canvas, typeof(CanvasGroup));
            var card = Add<Image>("Card", animator.transform, typeof(Image));
            var locked = Add<CanvasGroup>("Locked", card.transform, typeof(CanvasGroup));
            // The locked canvas lies under the card image, so the first test reaches it through
            // GetComponentInChildren<Image>() and then GetChild(0).
            Set(animator, "overallCanvas", animator.GetComponent<CanvasGroup>(), "collectibleImage", card, "transformToAnimate", card.transform,
                "lockImage", Add<Image>("Lock", locked.transform, typeof(Image)), "lockedCanvas", locked,
                "lockSprite", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero), "flash", Add<Flash>("Flash", canvas, typeof(Image)));
            // The sources are added in this order, so GetComponents<AudioSource>() yields unlock
            // first and turn-away second. Each clip holds 44100 samples at 44100 Hz, which is one
            // second.
            foreach (var f in new[] { "unlockAudioSource", "turnAwayAudioSource" })
            {
                var a = animator.gameObject.AddComponent<AudioSource>();
                a.clip = AudioClip.Create(f, 44100, 1, 44100, false);
                Set(animator, f, a);
            }
            unlocker = new GameObject("CardUnlocker").AddComponent<CardUnlocker>();
            Set(unlocker, "unlockAnimator", animator, "arTarget", frame);

            var tutorial = Add<UITutorialFade>("Tutorial", canvas, typeof(Image));
            // With playOnStart off, the hint waits for a found target instead of running when the
            // scene loads.
            Set(tutorial, "playOnStart", false, "startupDelay", 0.5f);

            listener = new GameObject("Listener").AddComponent<Listener>();
            WorldEventDispatcher.Instance.RegisterListener(listener);
            // Each target is named "Target" plus the name after its first four characters, e.g.
            // "Card10" gives "Target10". Its first child is the creature that Creature(i) returns.
            targets = names.Select((n, i) =>
            {
                var t = new GameObject("Target" + n.Substring(4), typeof(ImageTargetBehaviour));
                t.AddComponent<CollectibleTrackerOceans>().CollectibleItem = items[i];
                new GameObject("Creature", typeof(MeshRenderer), typeof(FreerangeFollower)).transform.SetParent(t.transform, false);
                return t.GetComponent<ImageTargetBehaviour>();
            }).ToArray();
        });
        // One frame after loading lets start-up work run, such as the ARActor_Hidden events,
        // before any assertion.
        Engine.Step(0.05f);
    }

    private Vector3[] Borders() { return frame.transform.Cast<Transform>().Select(b => b.localPosition).ToArray(); }
    private GameObject Creature(int i) { return targets[i].transform.GetChild(0).gameObject; }
    /// <summary>
    /// Raises AfterFadeIn with no argument, as a finished scene transition would.
    /// </summary>
    private static void FadeIn() { SceneTransitionEventDispatcher.DispatchSceneChangeEvent(SceneChangeEventType.AfterFadeIn, null); }
    /// <summary>
    /// Seen maps to TRACKED and unseen to NO_POSE, both reported through Engine.
    /// </summary>
    private void See(int i, bool seen) { Engine.SetTrackableStatus(targets[i], seen ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NO_POSE); }

    [Fact]
    public void ScanningNewCard_UnlocksItAndPlaysTheUnlockAnimation()
    {
        Engine.Reset();
        BuildScanner("Card1", "Card2");
        // A new card's creature starts inactive and both targets report hidden at load; the sort
        // keeps the check free of dispatch order.
        Assert.False(Creature(0).activeSelf);
        Assert.Equal(new[] { "ARActor_Hidden:Target1", "ARActor_Hidden:Target2" }, listener.Got.OrderBy(s => s));
        See(0, true);
        // During the 1 s displayTargetDelay the frame shrinks below scale 1.
        Run(0.1f);
        Assert.True(frame.transform.localScale.x < 1f);
        // Once the delay has passed, the card is unlocked and its image name and a category index
        // are stored. The animator shows, the icon hides, the creature stays hidden and the frame
        // is back at scale 1.
        Run(1.5f);
        Assert.True(items[0].IsUnlocked);
        Assert.Equal("Card1Image", PlayerPrefs.GetString("most_recent_ar_card_unlocked_name"));
        Assert.Equal(1, PlayerPrefs.GetInt("most_recent_unlocked_card_category_index", -1));
        Assert.True(animator.gameObject.activeSelf);
        Assert.False(icon.gameObject.activeSelf);
        Assert.False(Creature(0).activeSelf);
        Assert.Equal(1f, frame.transform.localScale.x);
        var sounds = animator.GetComponents<AudioSource>();
        var flash = animator.transform.parent.Find("Flash").GetComponent<Image>();
        // At 0.75 s into the animation the flash shows, the lock canvas has faded to 0 and the
        // unlock sound plays. 0.9 s later the turn-away sound plays, and after another 0.6 s the
        // animator and flash are off and the icon is back.
        Run(0.75f);
        Assert.True(flash.enabled);
        Assert.Equal(0f, animator.GetComponentInChildren<Image>().transform.GetChild(0).GetComponent<CanvasGroup>().alpha);
        Assert.True(sounds[0].isPlaying);
        Run(0.9f);
        Assert.True(sounds[1].isPlaying);
        Run(0.6f);
        Assert.False(animator.gameObject.activeSelf);
        Assert.False(flash.enabled);
        Assert.True(icon.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ScanningUnlockedCard_ShowsCreatureAndTutorial_LosingItHidesThem()
    {
        Engine.Reset();
        BuildScanner("Card1");
        items[0].IsUnlocked = true;
        var home = Borders();
        // After the fade-in the borders fly off-screen (magnitude above 1000) within 0.6 s and
        // return home by 1.8 s.
        FadeIn();
        Run(0.6f);
        Assert.True(Borders()[0].magnitude > 1000f);
        Run(1.2f);
        Assert.Equal(home, Borders());
        Assert.True(icon.gameObject.activeSelf);
        // An already unlocked card shows its creature once the delay has passed: object, renderer
        // and follower all on, with ARActor_Shown dispatched.
        See(0, true);
        Run(1.6f);
        var creature = Creature(0);
        Assert.True(creature.activeSelf && creature.GetComponent<MeshRenderer>().enabled && creature.GetComponent<FreerangeFollower>().enabled);
        Assert.Equal("ARActor_Shown:Target1", listener.Got.Last());
        Assert.False(icon.gameObject.activeSelf);
        // While the tutorial hint shows, the borders slide away again; losing the target brings
        // them home, hides the creature and dispatches ARActor_Hidden.
        Run(0.8f);
        Assert.True(Borders()[0].magnitude > 1000f);
        Assert.True(UnityEngine.Object.FindObjectOfType<UITutorialFade>().GetComponent<Image>().enabled);
        See(0, false);
        Run(0.8f);
        Assert.Equal(home, Borders());
        Assert.False(creature.activeSelf || creature.GetComponent<MeshRenderer>().enabled);
        Assert.Equal("ARActor_Hidden:Target1", listener.Got.Last());
    }

    [Fact]
    public void TutorialHint_ReplayedWhenTheCardIsFoundAgain_FadesInToItsAuthoredAlpha()
    {
        Engine.Reset();
        BuildScanner("Card1");
        items[0].IsUnlocked = true;
        var hint = UnityEngine.Object.FindObjectOfType<UITutorialFade>().GetComponent<Image>();
        See(0, true);
        // 7.5 s is long enough for the hint to appear and fade out again.
        Run(7.5f);
        Assert.False(hint.enabled);
        // Losing the card and finding it again replays the hint, which returns to the Image's own
        // alpha of 1 rather than staying faded.
        See(0, false);
        See(0, true);
        Run(3.2f);
        Assert.True(hint.enabled);
        Assert.Equal(1f, hint.color.a, 2);
    }

    [Fact]
    public void LosingTargetBeforeTheDelay_CancelsTheReveal()
    {
        Engine.Reset();
        BuildScanner("Card1");
        FadeIn();
        // Lets the fade-in border animation finish before the target is seen.
        Run(1.2f);
        See(0, true);
        Run(1f);
        // Losing the target resets the frame to scale 1 within 0.2 s.
        See(0, false);
        Run(0.2f);
        Assert.Equal(1f, frame.transform.localScale.x);
        // After the target is seen again, the card is still locked 0.6 s later, so the delay
        // restarted; 1.6 s later it is unlocked.
        See(0, true);
        Run(0.6f);
        Assert.False(items[0].IsUnlocked);
        Run(1f);
        Assert.True(items[0].IsUnlocked);
    }

    [Fact]
    public void NewCardDetectedThenTracked_OnlyUnlocksIt()
    {
        Engine.Reset();
        BuildScanner("Card1");
        // A new card first reported as DETECTED and then TRACKED is only unlocked; its creature is
        // not shown.
        Engine.SetTrackableStatus(targets[0], TrackableBehaviour.Status.DETECTED);
        Run(0.5f);
        See(0, true);
        Run(2f);
        Assert.True(items[0].IsUnlocked);
        Assert.False(Creature(0).activeSelf);
    }

    [Fact]
    public void RegisterCard_AnswersNullUnlockedAndNewCards()
    {
        Engine.Reset();
        BuildScanner("Card1", "Card2");
        items[1].IsUnlocked = true;
        // A null or already unlocked card returns false without showing the animator or writing
        // PlayerPrefs; only a new card returns true and starts the animation.
        Assert.False(unlocker.RegisterCard(null));
        Assert.False(unlocker.RegisterCard(items[1]));
        Assert.False(animator.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("most_recent_ar_card_unlocked_name"));
        Assert.True(unlocker.RegisterCard(items[0]));
        Assert.True(animator.gameObject.activeSelf);
    }

    [Fact]
    public void EditorCommand_NamesEachTrackerAfterItsItem()
    {
        Engine.Reset();
        BuildScanner("Card10", "Card2", "Card1");
        // UpdateGameObjectName renames each target after its item, e.g. "Target10" becomes
        // "Card10", and each target keeps its own item.
        foreach (var t in targets) t.SendMessage("UpdateGameObjectName");
        Assert.Equal(new[] { "Card10", "Card2", "Card1" }, targets.Select(t => t.name));
    }

    private ARGyroCamera BuildCamera()
    {
        ARGyroCamera gyro = null;
        Scene(() =>
        {
            // The camera carries VuforiaBehaviour, whose Update raises UpdateEvent after the host
            // has posed the transform, and ARGyroCamera moves this same transform.
            var cam = new GameObject("ARCamera", typeof(Camera), typeof(VuforiaBehaviour), typeof(ARRotateBySwipe));
            gyro = cam.AddComponent<ARGyroCamera>();
            Set(gyro, "moverTransform", cam.transform);
        });
        return gyro;
    }

    // One frame: Vuforia puts the camera 1 m from the target turned by targetYaw; the gyroscope reads pitch and gyroYaw.
    private static void Pose(Transform t, float targetYaw, float pitch, float gyroYaw, int frames = 1)
    {
        // Each frame the transform faces targetYaw and sits 1 m behind along its own forward axis,
        // as a tracked pose would.
        for (int i = 0; i < frames; i++)
        {
            t.rotation = Quaternion.Euler(0, targetYaw, 0);
            t.position = t.rotation * new Vector3(0, 0, -1);
            // The attitude is built so that undoing the sign flip of z and w, then rotating by
            // Euler(90,0,0), gives back Euler(pitch, gyroYaw, 0).
            var a = Quaternion.Inverse(Quaternion.Euler(90, 0, 0)) * Quaternion.Euler(pitch, gyroYaw, 0);
            Engine.SetGyroAttitude(new Quaternion(a.x, a.y, -a.z, -a.w));
            Engine.Step(0.05f);
        }
    }

    /// <summary>
    /// The angle in degrees between the camera's rotation and Euler(pitch, yaw, 0); it is 0 when
    /// they match.
    /// </summary>
    private static float Off(Transform t, float pitch, float yaw) { return Quaternion.Angle(t.rotation, Quaternion.Euler(pitch, yaw, 0)); }

    [Fact]
    public void GyroCamera_PitchFromGyroYawFromTarget_EasedOrbiting_ResetYaw()
    {
        Engine.Reset();
        Engine.SetSensors(true, true);
        var t = BuildCamera().transform;
        // After 20 frames at target yaw 30 and gyro pitch 20, the camera settles at (20, 30) and
        // stays 1 m from the target.
        Pose(t, 30, 20, 30, 20);
        Assert.True(Off(t, 20, 30) < 0.1f);
        Assert.True(Vector3.Distance(t.position, t.rotation * new Vector3(0, 0, -1)) < 0.001f);
        // One frame after the yaw jumps from 30 to 60, the camera is more than 3° from both, so it
        // eases rather than snaps.
        Pose(t, 60, 20, 60);
        Assert.True(Off(t, 20, 60) > 3f && Off(t, 20, 30) > 3f);
        Pose(t, 60, 20, 60, 20);
        Assert.True(Off(t, 20, 60) < 0.1f);
        // ResetYaw turns the current target yaw of 60 into heading 0 and keeps that offset: the
        // later target yaw of 90 gives heading 30.
        t.GetComponent<ARGyroCamera>().ResetYaw();
        Pose(t, 60, 20, 60, 20);
        Assert.True(Off(t, 20, 0) < 0.1f);
        Pose(t, 90, 20, 90, 20);
        Assert.True(Off(t, 20, 30) < 0.1f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GyroCamera_ResetYaw_ZeroesTheHeadingWhenGyroYawDiffers()
    {
        Engine.Reset();
        Engine.SetSensors(true, true);
        var t = BuildCamera().transform;
        // Even with gyro yaw 10 against target yaw 60, ResetYaw still brings the heading to 0.
        Pose(t, 60, 20, 10, 20);
        t.GetComponent<ARGyroCamera>().ResetYaw();
        Pose(t, 60, 20, 10, 20);
        Assert.True(Off(t, 20, 0) < 0.1f);
    }

    [Fact]
    public void GyroCamera_WithoutItsMover_LogsOneErrorAndTurnsOff()
    {
        Engine.Reset();
        Engine.SetSensors(true, true);
        ARGyroCamera gyro = null;
        // Without moverTransform, exactly one error is logged and the component disables itself.
        Scene(() => gyro = new GameObject("ARCamera", typeof(Camera)).AddComponent<ARGyroCamera>());
        Run(0.2f);
        Assert.Equal(new[] { "ARGyroCamera ERROR: moverTransform null" }, Engine.Errors);
        Assert.False(gyro.enabled);
    }

    // The AR camera with its swipe, settled on a target straight ahead.
    private Transform SwipeCamera()
    {
        Engine.Reset();
        Engine.SetSensors(true, true);
        var t = BuildCamera().transform;
        // Twelve frames settle the camera at pitch 20, yaw 0 before any touch.
        Pose(t, 0, 20, 0, 12);
        return t;
    }

    [Fact]
    public void SwipeCamera_DragAddsYaw_FlingDiesAway()
    {
        var t = SwipeCamera();
        Engine.TouchDown(0, new Vector2(500, 500));
        Pose(t, 0, 20, 0);
        // Five moves of 40 px, 200 px in all, add 20° of yaw, which is 0.1° per pixel.
        for (int i = 1; i <= 5; i++) { Engine.TouchMove(0, new Vector2(500 + 40 * i, 500)); Pose(t, 0, 20, 0); }
        Assert.True(Off(t, 20, 20) < 0.1f);
        // Releasing a moving drag flings on: past 28° after 5 frames, still growing over 40 more,
        // then fully stopped.
        Engine.TouchUp(0, new Vector2(700, 500));
        Pose(t, 0, 20, 0, 5);
        float yaw = t.rotation.eulerAngles.y;
        Assert.True(yaw > 28f);
        Pose(t, 0, 20, 0, 40);
        Assert.True(t.rotation.eulerAngles.y > yaw + 2f);
        yaw = t.rotation.eulerAngles.y;
        Pose(t, 0, 20, 0, 5);
        Assert.Equal(yaw, t.rotation.eulerAngles.y);
    }

    [Fact]
    public void SwipeCamera_TouchOverUI_LaterSwipeStillRotates()
    {
        var t = SwipeCamera();
        // The first tap lands on a UI image and adds no yaw; a later 100 px swipe still adds 10°.
        Add<Image>("Button", null, typeof(Image)).transform.position = new Vector3(100, 100, 0);
        Engine.TouchDown(0, new Vector2(100, 100));
        Engine.TouchUp(0, new Vector2(100, 100));
        Pose(t, 0, 20, 0, 3);
        Engine.TouchDown(0, new Vector2(500, 500));
        Engine.TouchMove(0, new Vector2(600, 500));
        Pose(t, 0, 20, 0, 2);
        Assert.True(Off(t, 20, 10) < 0.1f);
    }

    [Fact]
    public void SwipeCamera_TapLiftedAtOnce_NextTouchStartsAfresh()
    {
        var t = SwipeCamera();
        Engine.TouchDown(0, new Vector2(500, 500));
        Pose(t, 0, 20, 0);
        // The swipe is read only when the tracked pose moves, so the frame of the lift goes unseen.
        Engine.TouchUp(0, new Vector2(500, 500));
        Engine.Step(0.05f);
        Pose(t, 0, 20, 0);
        // The new touch at 900 must not be read as a jump from 500, which would add 40°.
        Engine.TouchDown(0, new Vector2(900, 500));
        Pose(t, 0, 20, 0);
        Assert.True(Off(t, 20, 0) < 0.1f);
    }

    [Fact]
    public void SwipeCamera_DragHeldStillThenReleased_DoesNotFling()
    {
        var t = SwipeCamera();
        Engine.TouchDown(0, new Vector2(500, 500));
        Engine.TouchMove(0, new Vector2(600, 500));
        // The 100 px move gives 10°, and after 4 still frames the release adds no fling.
        Pose(t, 0, 20, 0, 4);
        Engine.TouchUp(0, new Vector2(600, 500));
        Pose(t, 0, 20, 0, 10);
        Assert.True(Off(t, 20, 10) < 0.1f);
    }

    [Theory]
    [InlineData(false, RuntimePlatform.Android, false, false)]
    [InlineData(true, RuntimePlatform.WindowsEditor, true, false)]
    [InlineData(true, RuntimePlatform.Android, false, true)]
    public void GyroCamera_RemovesItselfInEditorOrWithoutSensors(bool sensors, RuntimePlatform platform, bool editor, bool stays)
    {
        Engine.Reset();
        Engine.SetSensors(sensors, sensors);
        Engine.SetPlatform(platform, editor);
        var gyro = BuildCamera();
        Pose(gyro.transform, 0, 20, 0, 2);
        // Casting to bool tells whether the component still exists. Without sensors, or in the
        // editor, it removes itself and the camera keeps the tracked yaw-only pose.
        Assert.Equal(stays, (bool)gyro);
        Assert.Equal(stays, Off(gyro.transform, 20, 0) < 0.1f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UICamera_CopiesARProjection()
    {
        Engine.Reset();
        Camera ui = null;
        Scene(() =>
        {
            var ar = new GameObject("AR", typeof(Camera)).GetComponent<Camera>();
            // One frame later the UI camera holds the AR camera's projection.
            ar.projectionMatrix = Matrix4x4.Scale(new Vector3(2, 3, 4));
            ui = new GameObject("UI", typeof(Camera)).GetComponent<Camera>();
            var sync = ui.gameObject.AddComponent<ARUICamera>();
            Set(sync, "uiCamera", ui, "arCamera", ar);
        });
        Engine.Step(0.05f);
        Assert.Equal(Matrix4x4.Scale(new Vector3(2, 3, 4)), ui.projectionMatrix);
    }

    [Fact]
    public void TaggedObjects_LookLockedUntilUnlocked_HideItem_CreatureOff()
    {
        Engine.Reset();
        var item = ScriptableObject.CreateInstance<CollectibleItem>();
        item.name = "Card7";
        var lockedMat = new Material(Shader.Find("Locked"));
        TagUnlocker tags = null;
        GameObject creature = null;
        Renderer metal = null, plain = null;
        Scene(() =>
        {
            var root = new GameObject("World");
            metal = new GameObject("Metal", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            metal.sharedMaterials = new[] { new Material(Shader.Find("Apollo/CondensedMetals")) { name = "M1" }, new Material(Shader.Find("Apollo/MetalTextured")) { name = "M2" } };
            plain = new GameObject("Plain", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            plain.sharedMaterial = new Material(Shader.Find("Standard"));
            foreach (var r in new[] { metal, plain })
            {
                r.tag = "Card7";
                r.transform.SetParent(root.transform);
            }
            tags = root.AddComponent<TagUnlocker>();
            Set(tags, "lockedMaterial", lockedMat, "tagCardMaps", new List<TagUnlocker.TagCardMap> { new TagUnlocker.TagCardMap { tag = "Card7", item = item } });
            creature = new GameObject("Creature");
            Set(creature.AddComponent<TagUnlockerCreatures>(), "collectibleItem", item);
        });
        Engine.Step(0.05f);
        // While locked, every material slot of a renderer with the listed metal shaders becomes
        // lockedMat, the Standard-shaded renderer is turned off and the creature is deactivated.
        Assert.Equal(new[] { lockedMat, lockedMat }, metal.sharedMaterials);
        Assert.False(plain.enabled);
        Assert.False(creature.activeSelf);
        item.IsUnlocked = true;
        // After unlocking, HandleTagMap restores the metal materials; a slot still using the
        // locked shader would map to "" and fail the check.
        tags.HandleTagMap();
        Assert.Equal(new[] { "M1", "M2" }, metal.sharedMaterials.Select(m => m.shader == lockedMat.shader ? "" : m.name.Substring(0, 2)));
        Assert.True(plain.enabled);
        // HideItem deactivates every object tagged with the item's tag.
        tags.HideItem(item);
        Assert.False(metal.gameObject.activeSelf || plain.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TutorialHint_FadesInAfterDelay_OutAfterDurationOrTap(bool tap)
    {
        Engine.Reset();
        Image img = null;
        Scene(() =>
        {
            img = Add<Image>("Tutorial", null, typeof(Image));
            img.color = new Color(1, 1, 1, 0.8f);
            var tut = img.gameObject.AddComponent<UITutorialFade>();
            Set(tut, "startupDelay", 1f, "showDuration", 2f);
        });
        // The image stays off through the 1 s delay, then shows at its authored alpha of 0.8.
        Run(0.5f, 0.1f);
        Assert.False(img.enabled);
        Run(1.7f, 0.1f);
        Assert.True(img.enabled);
        Assert.Equal(0.8f, img.color.a, 2);
        // A tap, touch down and up one frame apart, ends the hint early; without it the hint is
        // still on 1.1 s later, and both cases end hidden.
        if (tap)
        {
            Engine.TouchDown(0, Vector2.one);
            Engine.Step(0.1f);
            Engine.TouchUp(0, Vector2.one);
            Engine.Step(0.1f);
        }
        Run(1.1f, 0.1f);
        Assert.Equal(!tap, img.enabled);
        Run(1f, 0.1f);
        Assert.False(img.enabled);
    }

    [Theory]
    [InlineData(VuforiaUnity.InitError.INIT_NO_CAMERA_ACCESS, "Voor het gebruik")]
    [InlineData(VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED, "Helaas ondersteunt")]
    [InlineData(VuforiaUnity.InitError.INIT_ERROR, "Er is helaas")]
    public void ARErrorPopup_ShowsTextForError_ButtonHandsItBack(VuforiaUnity.InitError error, string text)
    {
        Engine.Reset();
        VuforiaErrorPopupView popup = null;
        Text message = null, label = null;
        Scene(() =>
        {
            popup = new GameObject("Popup").AddComponent<VuforiaErrorPopupView>();
            var content = Add<RectTransform>("Content", popup.transform);
            var button = Add<Button>("Button", content, typeof(Image), typeof(Button));
            label = Add<Text>("Label", button.transform, typeof(Text));
            message = Add<Text>("Message", content, typeof(Text));
            Set(popup, "content", content.gameObject, "button", button, "buttonTextfield", label, "textField", message);
        });
        var got = new List<VuforiaUnity.InitError>();
        popup.OnButtonClicked = got.Add;
        popup.SetErrorMessage(error);
        popup.Show();
        // Half a second after Show, the content is at full scale; each error selects its own
        // message, checked by its opening words.
        Run(0.5f);
        Assert.Equal(Vector3.one, popup.transform.GetChild(0).localScale);
        Assert.StartsWith(text, message.text);
        Assert.Equal("TORNAR", label.text);
        Engine.Click(popup.GetComponentInChildren<Button>());
        // The click hands back the same error through OnButtonClicked, exactly once.
        Assert.Equal(new[] { error }, got);
    }
}
