/*
 * Drives the game scene end to end through the Engine harness. Boot registers a "Boot" scene
 * holding the transition manager, a Spy listener and an error manager, then asks the manager to
 * switch into "Reef", whose builder BuildGame wires the camera rig, stereo renderer, anchors and
 * scene UI. Each test calls Engine.Reset before Boot and sets the eased and extraListener fields
 * first when it needs them, because BuildGame reads them while the scene loads. The Spy and the
 * static drawn counter collect what transition events and the stereo overlay report, and
 * AssertSwitched reads them to check that a later switch kept the payload. Tests then feed
 * touches, keys, clicks and gyro values while stepping simulated time in 0.05 s frames.
 */
using System;
using CYTELIX.SceneTransitions;
using DG.Tweening;
using StandIn;
using UI.ErrorManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The 360 and headset scenes ("Reef" serves both), entered through a scene switch from "Boot".
public class GameSceneTests
{
    /// <summary>
    /// Sits on the "Transitions" object in the boot scene so it hears the scene change events; its
    /// fields are static because the object is made inside a scene callback and the tests hold no
    /// reference to it.
    /// </summary>
    private class Spy : MonoBehaviour, ITransitionEventListener
    {
        /// <summary>
        /// Payload of the most recent event; AssertSwitched compares its fields with what Boot
        /// sent.
        /// </summary>
        public static BaseTransitionPayload Last;
        /// <summary>
        /// Value of drawn at the moment the overlay went opaque; Boot sets it to -1 so a test can
        /// tell "never reached" apart from "reached with zero draws".
        /// </summary>
        public static int DrawnAtOpaqueOut;

        public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload p)
        {
            Last = p;
            if (type == SceneChangeEventType.OverlayOpaqueOut) DrawnAtOpaqueOut = drawn;
        }
    }

    /// <summary>
    /// Simulated frame length in seconds, so Engine.Run(1f, Frame) advances twenty frames.
    /// </summary>
    private const float Frame = 0.05f;
    /// <summary>
    /// Counts AfterUIOverlayDrawn events from the stereo renderer; static so the Spy can read it,
    /// and reset by Boot.
    /// </summary>
    private static int drawn;
    private TALROVANCamRig3 rig;
    private TALROVANMouse360Cam cam360;
    private TALROVANStereoRender stereo;
    private GameSceneUI ui;
    private Transform ui360, a360, aVR, desc, anchor, btnAnchor, btnFollower, offAnchor;
    private Material fade;
    private CollectibleCategory category;
    private CollectibleItem item;
    /// <summary>
    /// Read by BuildGame: eased turns off FollowInstant on both movement controllers, and
    /// extraListener adds a second AudioListener outside the rig.
    /// </summary>
    private bool eased, extraListener;

    /// <summary>
    /// SetParent with false keeps local values, so later localPosition assignments are relative to
    /// the parent.
    /// </summary>
    private static GameObject Go(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        return Go(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Writes a serialized field by name and returns the same component, so calls nest as
    /// Set(Set(c, "a", x), "b", y).
    /// </summary>
    private static T Set<T>(T c, string field, object value) where T : Component
    {
        Engine.SetField(c, field, value);
        return c;
    }

    /// <summary>
    /// Puts the buttons under "Content" to match the "Content/Back" and "Content/Continue" paths
    /// the tests look up; the NoGyroscoop view gets no continue button, which is why tests press
    /// Back or skip Continue for it.
    /// </summary>
    private static GameObject Popup<T>(string name) where T : AbstractPopupView
    {
        return Engine.MakePrefab(name, go =>
        {
            var content = Go("Content", go.transform);
            var view = Set(go.AddComponent<T>(), "content", content);
            Set(view, "backButton", Add<Button>("Back", content.transform));
            if (!(view is NoGyroscoopPopupView)) Set(view, "continueButton", Add<Button>("Continue", content.transform));
        });
    }

    /// <summary>
    /// Runs when the switch loads "Reef", so it sees fade, item, eased and extraListener as the
    /// test and Boot set them beforehand.
    /// </summary>
    private void BuildGame()
    {
        Go("EventSystem", null, typeof(EventSystem));
        var rigGo = Go("CamRig", null);
        var c360 = Go("360", rigGo.transform);
        var cVR = Go("VR", rigGo.transform);
        // One container holds the 360 camera and one the VR camera; tests check that only the one
        // for the booted scene type is active.
        rig = Set(Set(rigGo.AddComponent<TALROVANCamRig3>(), "container360", c360), "containerVR", cVR);
        Set(rigGo.AddComponent<TALROVANMovementController>(), "FollowInstant", !eased);
        var camGo = Go("Camera360", c360.transform, typeof(Camera), typeof(AudioListener));
        camGo.tag = "MainCamera";
        cam360 = Set(camGo.AddComponent<TALROVANMouse360Cam>(), "fadeMaterial", fade);
        var vrGo = Go("CameraVR", cVR.transform, typeof(Camera));
        vrGo.tag = "MainCamera";
        stereo = Set(vrGo.AddComponent<TALROVANStereoRender>(), "fadeMaterial", fade);
        // Each overlay draw bumps the shared counter that the overlay test reads.
        stereo.AfterUIOverlayDrawn += () => drawn++;
        vrGo.AddComponent<TALROVANOverlayUI>();
        vrGo.AddComponent<GoogleCardboardHeadTracking>();
        vrGo.AddComponent<AudioListener>();
        if (extraListener) Go("Other", null, typeof(AudioListener));
        Go("Activator", null, typeof(TALROVANCamRigActivator));
        // The rig is expected to end up at this anchor's (0,0,2).
        anchor = Go("Anchor", null, typeof(TALROVANMovementAnchor)).transform;
        anchor.position = new Vector3(0, 0, 2);
        btnAnchor = Go("BtnAnchor", null, typeof(VRButtonsMovementAnchor)).transform;
        btnAnchor.position = new Vector3(1, 2, 3);
        btnAnchor.rotation = Quaternion.Euler(0, 40, 0);
        btnFollower = Go("BtnFollower", null).transform;
        Set(btnFollower.gameObject.AddComponent<VRButtonsMovementController>(), "FollowInstant", !eased);
        offAnchor = Go("OffAnchor", null, typeof(OffScreenAnchorMovementController)).transform;
        desc = Go("Description", null).transform;
        a360 = Go("A360", null).transform;
        a360.localPosition = new Vector3(0, -1, 3);
        aVR = Go("AVR", null).transform;
        aVR.localPosition = new Vector3(5, 0, 0);
        // The positioner moves the floating description to anchor360 or anchorVR depending on the
        // scene type.
        var pos = Set(Go("Positioner", null).AddComponent<VideoFeedPositioner>(), "anchor360", a360);
        Set(Set(pos, "anchorVR", aVR), "floatingDescription", desc.gameObject);
        // This item is what the payload is expected to carry out again as Item after a switch.
        Add<NavigationMotionController>("Nav", null).CurrentItem = item;

        var uiGo = Go("UI", null);
        ui360 = Go("UI360", uiGo.transform, typeof(Canvas), typeof(CanvasGroup)).transform;
        var uiVR = Go("UIVR", uiGo.transform);
        ui = Set(Set(uiGo.AddComponent<GameSceneUI>(), "container360", ui360), "containerVR", uiVR.transform);
        // These three fields are the scene buttons the button and prompt tests press.
        Set(ui, "Btn2D_Menu2D", Add<Button>("Menu", ui360));
        Set(ui, "Btn2D_GameSceneVR", Add<Button>("VRBtn", ui360));
        Set(ui, "BtnVR_GameScene2D", Add<GazeListener>("Gaze", uiVR.transform));
    }

    // Boots, then switches into the game scene (with a fade linked when asked) and lets it settle.
    private void Boot(SceneType target, bool cover = false)
    {
        // The counter and the Spy are static, so they must be reset on every boot or values from
        // an earlier test leak in.
        drawn = 0;
        Spy.DrawnAtOpaqueOut = -1;
        fade = new Material(Shader.Find("Fade"));
        category = ScriptableObject.CreateInstance<CollectibleCategory>();
        item = ScriptableObject.CreateInstance<CollectibleItem>();
        // The callback runs when LoadScene("Boot") loads the scene, so the transition and error
        // managers exist before SwitchScenes is called.
        Engine.RegisterScene("Boot", () =>
        {
            var handler = Go("Transitions", null, typeof(SceneTransitionManager), typeof(Spy)).GetComponent<SceneTransitionHandler>();
            var fadePrefab = Engine.MakePrefab("Fade", go =>
            {
                var t = go.AddComponent<BasicSceneTransition>();
                Set(Set(t, "group", Add<CanvasGroup>("G", go.transform)), "loader", Add<CanvasGroup>("L", go.transform));
            });
            // Only with cover does the handler get a linkage that plays the fade prefab when
            // moving from Menu2D to the target; without it the switch runs with no covering
            // transition.
            if (cover) Set(handler, "linkage", new[] { new SceneTransitionLinkage { Current = SceneType.Menu2D, Target = target, ResourceTransitionPrefab = fadePrefab.GetComponent<BasicSceneTransition>() } });
            var em = Go("Errors", null, typeof(DevicePerformanceIndicator)).AddComponent<ErrorManager>();
            Set(Set(Set(em, "NoGyroscopePrefab", Popup<NoGyroscoopPopupView>("NoGyro")), "BadPerformancePrefab", Popup<BadPerformancePopupView>("BadPerf")), "SmallDevicePrefab", Popup<SmallDevicePopupView>("Small"));
        });
        Engine.RegisterScene("Reef", BuildGame);
        Engine.RegisterScene("Menu2D", () => { });
        Engine.LoadScene("Boot");
        Engine.Step();
        // The category and layout sent here are what AssertSwitched later expects to survive every
        // switch.
        SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload { TargetSceneType = target, CustomSceneName = "Reef", Category = category, CollectionLayout = ECollectionLayout.Dinos });
        // Waits at most 5 s of simulated time, in 0.05 s frames, for the switch to finish.
        Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 5f, Frame);
    }

    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.InRange(Vector3.Distance(expected, actual), 0f, tolerance);
    }

    /// <summary>
    /// Sums the wrapped differences of pitch, yaw and roll (roll expected 0), so 351 and -9 count
    /// as equal; the total must stay within 0.05 degrees.
    /// </summary>
    private static void Euler(float x, float y, Transform t)
    {
        Vector3 e = t.eulerAngles;
        Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(x, e.x)) + Mathf.Abs(Mathf.DeltaAngle(y, e.y)) + Mathf.Abs(Mathf.DeltaAngle(0, e.z)), 0f, 0.05f);
    }

    /// <summary>
    /// One frame lets a button or key handler start the switch before waiting on it; the payload
    /// must keep the category, item and layout from Boot, and only a switch to Menu2D clears the
    /// custom scene name.
    /// </summary>
    private void AssertSwitched(SceneType type, string sceneName)
    {
        Engine.Step(Frame);
        Engine.RunUntil(() => !SceneTransitionManager.IsBusy, 5f, Frame);
        Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
        Assert.Equal(type, Spy.Last.TargetSceneType);
        Assert.Equal(sceneName == "Menu2D" ? null : "Reef", Spy.Last.CustomSceneName);
        Assert.Same(category, Spy.Last.Category);
        Assert.Same(item, Spy.Last.Item);
        Assert.Equal(ECollectionLayout.Dinos, Spy.Last.CollectionLayout);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The 2D case runs with eased movement and no extra listener, the VR case with instant
    /// movement and a second AudioListener in the scene.
    /// </summary>
    [Theory]
    [InlineData(SceneType.GameScene2D, false, true)]
    [InlineData(SceneType.GameSceneVR, true, false)]
    public void CamRig_EnablesTheSceneTypesView_FadesIn_AndPlacesAnchors(SceneType type, bool other, bool easing)
    {
        Engine.Reset();
        extraListener = other;
        eased = easing;
        bool vr = type == SceneType.GameSceneVR;
        Boot(type);
        Assert.Equal(!vr, cam360.gameObject.activeInHierarchy);
        Assert.Equal(vr, stereo.gameObject.activeInHierarchy);
        Assert.Equal(!vr, ui360.gameObject.activeSelf);
        // Without the extra listener both rig listeners stay enabled; with one elsewhere in the
        // scene at least one of them is expected to be disabled.
        Assert.Equal(!other, cam360.GetComponent<AudioListener>().enabled && stereo.GetComponent<AudioListener>().enabled);
        // Right after the switch the camera fade is partway, alpha between 0.3 and 0.9, and one
        // second later it is fully clear.
        Assert.InRange(fade.color.a, 0.3f, 0.9f);
        Engine.Run(1f, Frame);
        Assert.Equal(0f, fade.color.a);
        Near(anchor.position, rig.transform.position);
        Near(btnAnchor.position, btnFollower.position);
        Assert.Same(Camera.main.transform, offAnchor.parent);
        Transform c = Camera.main.transform;
        // The off-screen anchor hangs under the main camera, 1.6 behind, 3.5 above and 0.45 to the
        // right in camera space.
        Near(c.position - c.forward * 1.6f + c.up * 3.5f + c.right * 0.45f, offAnchor.position);
        // In VR the description sits at aVR's (5,0,0); in 360 it is expected at (0,-1,5), which is
        // a360's (0,-1,3) with the rig's z of 2 added.
        Near(vr ? new Vector3(5, 0, 0) : new Vector3(0, -1, 5), desc.position);
        Assert.Empty(Engine.Errors);
        // With FollowInstant the rig jumps straight to z 12 in one 0.01 s step; eased, it covers
        // only 2 of the 10 units and lands at z 4.
        anchor.position = new Vector3(0, 0, 12);
        Engine.Step(0.01f);
        Near(new Vector3(0, 0, eased ? 4 : 12), rig.transform.position);
    }

    [Fact]
    public void Canvas360_InTheFlatScene_DrawsThroughTheMainCameraAtPlaneDistance1()
    {
        Engine.Reset();
        Boot(SceneType.GameScene2D);
        Canvas canvas = ui360.GetComponent<Canvas>();
        Assert.Same(Camera.main, canvas.worldCamera);
        Assert.Equal(1f, canvas.planeDistance);
    }

    [Fact]
    public void Overlays_HideWhileTheTransitionCovers_AndComeBack()
    {
        Engine.Reset();
        Boot(SceneType.GameSceneVR, cover: true);
        // With cover the overlay must not have drawn yet when the transition went opaque, yet it
        // draws once the switch ends.
        Assert.Equal(0, Spy.DrawnAtOpaqueOut);
        Assert.True(drawn > 0);
        // Raising OverlayOpaqueIn by hand hides the overlays again, so the count must stay put for
        // 0.2 s.
        SceneTransitionEventDispatcher.DispatchSceneChangeEvent(SceneChangeEventType.OverlayOpaqueIn, Spy.Last);
        int before = drawn;
        Engine.Run(0.2f, Frame);
        Assert.Equal(before, drawn);
    }

    /// <summary>
    /// Takes x,y pairs and moves touch 0 to each point in turn, one frame per point.
    /// </summary>
    private static void Move(params float[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
        {
            Engine.TouchMove(0, new Vector2(xy[i], xy[i + 1]));
            Engine.Step(Frame);
        }
    }

    private static void Down(float x, float y)
    {
        Engine.TouchDown(0, new Vector2(x, y));
        Engine.Step(Frame);
    }

    /// <summary>
    /// Two frames after lifting, so the release is handled before the test goes on.
    /// </summary>
    private static void Release()
    {
        Engine.TouchUp(0, Input.mousePosition);
        Engine.Step(Frame);
        Engine.Step(Frame);
    }

    [Fact]
    public void Look360_DragTurnsAndClamps_SpinsOn_IgnoresInputWhileTravelling()
    {
        Engine.Reset();
        Boot(SceneType.GameScene2D);
        Transform t = cam360.transform;
        // Each 30 px turns 9 degrees: 30 px right gives yaw 351, then 30 px up gives pitch 9.
        Down(100, 100);
        Move(130, 100, 130, 130);
        Euler(9, 351, t);
        // Another 200 px up would reach pitch 69, but pitch stops at 55.
        Move(130, 180, 130, 230, 130, 280, 130, 330);
        Euler(55, 351, t);
        // Dragging far down stops pitch at 315, that is -45.
        Move(130, 280, 130, 230, 130, 180, 130, 130, 130, 80, 130, 30, 130, -20);
        Euler(315, 351, t);
        // A last 30 px to the right before release starts a spin; within one second yaw must drift
        // 5 to 40 degrees further down and then hold still.
        Move(160, -20);
        float moved = t.eulerAngles.y;
        Release();
        Engine.Run(1f, Frame);
        float settled = t.eulerAngles.y;
        Assert.InRange(settled, moved - 40f, moved - 5f);
        Engine.Run(0.5f, Frame);
        Assert.Equal(settled, t.eulerAngles.y);

        Down(200, 100);
        Move(260, 100);
        Release();
        // ResetOrientation right after a flick must stop any leftover spin.
        cam360.ResetOrientation();
        Quaternion stopped = t.rotation;
        Engine.Run(0.5f, Frame);
        Assert.Equal(stopped, t.rotation);

        // After NavigationNode_Clicked drags are ignored until NavigationNode_Completed arrives.
        WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.NavigationNode_Clicked, null);
        Down(100, 100);
        Move(300, 300);
        Release();
        Assert.Equal(stopped, t.rotation);
        WorldEventDispatcher.Instance.DispatchEvent(WorldEventType.NavigationNode_Completed, null);
        Down(100, 100);
        Move(110, 100);
        Assert.NotEqual(stopped, t.rotation);
        Release();
        cam360.ResetOrientation();

        float yaw = t.eulerAngles.y;
        // A linear 30 degree tween over 0.5 s is expected partway after 0.3 s, between 5 and 25
        // degrees, and complete after the next 0.5 s.
        rig.TweenYaw(yaw + 30f, 0.5f, Ease.Linear);
        Engine.Run(0.3f, Frame);
        Assert.InRange(Mathf.DeltaAngle(yaw, t.eulerAngles.y), 5f, 25f);
        Engine.Run(0.5f, Frame);
        Euler(0, yaw + 30f, t);
    }

    /// <summary>
    /// At 400 dpi 1920x1080 is 12.192 x 6.858 cm, room for two 5.3 cm eye viewports; 800x480 is
    /// only 5.08 cm wide, too narrow, and is the overflow case.
    /// </summary>
    [Theory]
    [InlineData(1920, 1080, false)]
    [InlineData(800, 480, true)]
    public void StereoRender_SetsUpTheEyes_FromTheScreenSize(int width, int height, bool overflow)
    {
        Engine.Reset();
        Engine.SetScreen(width, height, 400);
        Boot(SceneType.GameSceneVR);
        // GetComponentsInChildren includes the stereo camera itself at index 0, so the eyes follow
        // at 1 and 2 and the post camera at 3.
        Camera[] eyes = stereo.GetComponentsInChildren<Camera>();
        Camera left = eyes[1], right = eyes[2], post = eyes[3];
        Assert.Equal("TALROVANEye_Post", post.name);
        Assert.Equal(200f, left.fieldOfView + right.fieldOfView);
        // The eyes sit 0.032 either side of centre, left at negative x, and the two offsets
        // cancel.
        Near(new Vector3(0.032f, -0.032f, 0), new Vector3(Mathf.Abs(left.transform.localPosition.x), -Mathf.Abs(right.transform.localPosition.x), left.transform.localPosition.x + right.transform.localPosition.x), 0.0001f);
        Assert.True(left.transform.localPosition.x < 0);
        Assert.True(post.depth > left.depth && left.depth > stereo.GetComponent<Camera>().depth);
        Assert.Equal(overflow, left.targetTexture != null);
        Assert.Same(left.targetTexture, right.targetTexture);
        float cmW = width / 400f * 2.54f, cmH = height / 400f * 2.54f;
        // Worked for 1920x1080: y = 0.45/6.858 ≈ 0.0656, width = 5.3/12.192 ≈ 0.4347, height =
        // 5.3/6.858 ≈ 0.7728, and the left eye starts at 0.5 - 0.4347 ≈ 0.0653 so both eyes meet
        // in the middle; in overflow each eye takes a full half.
        Rect expected = overflow ? new Rect(0.5f, 0, 0.5f, 1) : new Rect(0.5f, (3.1f - 2.65f) / cmH, 5.3f / cmW, 5.3f / cmH);
        Near(new Vector3(expected.x, expected.y, expected.width), new Vector3(right.rect.x, right.rect.y, right.rect.width), 0.001f);
        Near(new Vector3(expected.height, overflow ? 0f : 0.5f - expected.width), new Vector3(right.rect.height, left.rect.x), 0.001f);

        // Adding a second behaviour checks that ReplacePostProcess leaves exactly one, with a 0.1
        // vignette.
        stereo.gameObject.AddComponent<PostProcessingBehaviour>();
        stereo.ReplacePostProcess();
        PostProcessingBehaviour[] pp = stereo.GetComponents<PostProcessingBehaviour>();
        Assert.Single(pp);
        Assert.True(pp[0].profile.vignette.enabled);
        Assert.Equal(0.1f, pp[0].profile.vignette.settings.intensity);
    }

    private static void Tap(float x, float y)
    {
        Down(x, y);
        Engine.TouchUp(0, new Vector2(x, y));
        Engine.Step(Frame);
    }

    [Fact]
    public void OverlayClose_TappedTopLeft_FiresOnce_AndGoesBackTo360()
    {
        Engine.Reset();
        Boot(SceneType.GameSceneVR);
        int closed = 0;
        stereo.GetComponent<TALROVANOverlayUI>().OnButtonClose.AddListener(() => closed++);
        // A tap at the centre must do nothing; the close area is the top-left corner, where
        // (50,1050) lies with y counted upward.
        Tap(960, 540);
        Engine.Run(0.5f, Frame);
        Assert.Equal(0, closed);
        // Two taps on the close area raise OnButtonClose only once and switch back to the 360
        // scene.
        Tap(50, 1050);
        Tap(50, 1050);
        Engine.Run(0.5f, Frame);
        Assert.Equal(1, closed);
        AssertSwitched(SceneType.GameScene2D, "Reef");
    }

    [Fact]
    public void OverlayClose_WithoutANavigationController_StillGoesBackTo360()
    {
        Engine.Reset();
        Boot(SceneType.GameSceneVR);
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<NavigationMotionController>());
        Tap(50, 1050);
        Engine.Run(0.5f, Frame);
        // AssertSwitched compares Item with this field; with the controller that held the item
        // destroyed, the payload is expected to carry none.
        item = null;
        AssertSwitched(SceneType.GameScene2D, "Reef");
    }

    private static void Gyro(float yaw)
    {
        // The attitude of a device held upright and turned to the given heading.
        Quaternion q = Quaternion.Euler(-90, 0, 0) * Quaternion.Euler(0, yaw, 0);
        Engine.SetGyroAttitude(new Quaternion(q.x, q.y, -q.z, -q.w));
    }

    [Fact]
    public void HeadTracking_TurnsWithTheGyroscope_Recentres_AndTweensYaw()
    {
        Engine.Reset();
        Engine.SetSensors(true, false);
        // The device already points at heading 20 when the scene starts, yet the view begins at
        // yaw 0, so the start heading becomes zero.
        Gyro(20);
        Boot(SceneType.GameSceneVR);
        Transform t = stereo.transform;
        Euler(0, 0, t);
        // Turning to 50 is a 30 degree turn from the start heading.
        Gyro(50);
        Engine.Run(1f, Frame);
        Euler(0, 30, t);
        rig.ResetOrientation();
        Euler(0, 0, t);
        // A -90 tween ends at yaw 270.
        rig.TweenYaw(-90, 0.5f, Ease.Linear);
        Engine.Run(1f, Frame);
        Euler(0, 270, t);
    }

    /// <summary>
    /// No gyro gives NoGyro; a 50 ms average frame gives BadPerf; 1200 px at 400 dpi, 7.62 cm wide,
    /// gives Small; otherwise the button goes straight to VR.
    /// </summary>
    [Theory]
    [InlineData(false, 0, 1920, "NoGyro")]
    [InlineData(true, 50, 1920, "BadPerf")]
    [InlineData(true, 0, 1200, "Small")]
    [InlineData(true, 0, 1920, null)]
    public void VRButton_PromptsTheDeviceProblem_OrGoesToVR(bool gyro, int frameMs, int width, string popup)
    {
        Engine.Reset();
        Engine.SetSensors(gyro, false);
        Engine.SetScreen(width, 1080, 400);
        // Three stored samples totalling frameMs*3 ms make the average frame time frameMs.
        PlayerPrefs.SetInt("PerfBench_Count", 3);
        PlayerPrefs.SetFloat("PerfBench_TotalMS", frameMs * 3);
        Boot(SceneType.GameScene2D);
        var vrButton = Engine.GetField<Button>(ui, "Btn2D_GameSceneVR");
        // The first pass presses Back and must stay in 2D; the second presses Continue, except for
        // NoGyro, whose popup has only Back.
        for (int pass = 0; pass < 2 && popup != null; pass++)
        {
            Engine.Click(vrButton);
            Engine.Step(Frame);
            Transform prompt = ui360.Find(popup + "(Clone)");
            Assert.True(ErrorManager.Instance.GetIsPromptDisplayed());
            // The popup content scales in: partway after one frame, full size after 0.3 s.
            Assert.InRange(prompt.GetChild(0).localScale.x, 0.01f, 0.99f);
            Engine.Run(0.3f, Frame);
            Assert.Equal(Vector3.one, prompt.GetChild(0).localScale);
            Engine.Click(prompt.Find(pass == 0 || popup == "NoGyro" ? "Content/Back" : "Content/Continue").GetComponent<Button>());
            Engine.Step(Frame);
            // Unity's overloaded bool is false for a destroyed object, so this checks the prompt
            // was removed.
            Assert.False(prompt);
            Assert.False(ErrorManager.Instance.GetIsPromptDisplayed());
            if (pass == 0) Assert.Equal(SceneType.GameScene2D, Spy.Last.TargetSceneType);
        }
        // NoGyro never leads to VR, so there is no switch to check.
        if (popup == "NoGyro") return;
        if (popup == null) Engine.Click(vrButton);
        AssertSwitched(SceneType.GameSceneVR, "Reef");
    }

    [Theory]
    [InlineData(ErrorType.NoGyroscopeFound)]
    [InlineData(ErrorType.BadPerformance)]
    [InlineData(ErrorType.SmallDevice)]
    public void ErrorPrompts_RunTheirActionOncePerOpening_AndClear(ErrorType type)
    {
        Engine.Reset();
        Boot(SceneType.GameScene2D);
        int backs = 0;
        var canvas = ui360.GetComponent<Canvas>();
        ErrorManager.Instance.PromptError(type, canvas, () => backs++);
        Engine.Step(Frame);
        // Clicking twice in one frame must run the back action only once.
        Button back = ui360.GetComponentInChildren<AbstractPopupView>().transform.Find("Content/Back").GetComponent<Button>();
        Engine.Click(back);
        Engine.Click(back);
        Engine.Step(Frame);
        Assert.Equal(1, backs);
        Assert.False(back);
        // The second opening adds a continue action worth 10; clicking Continue twice adds it
        // once, making 11, and NoGyro has no Continue to press.
        ErrorManager.Instance.PromptError(type, canvas, () => backs++, () => backs += 10);
        Engine.Step(Frame);
        Transform next = ui360.GetComponentInChildren<AbstractPopupView>().transform.Find("Content/Continue");
        if (next != null)
        {
            Engine.Click(next.GetComponent<Button>());
            Engine.Click(next.GetComponent<Button>());
            Engine.Step(Frame);
            Assert.Equal(11, backs);
        }
        // A prompt with no action still counts as displayed until ClearAllOpenErrorPrompts removes
        // it.
        ErrorManager.Instance.PromptError(type, canvas, null);
        Assert.True(ErrorManager.Instance.GetIsPromptDisplayed());
        ErrorManager.Instance.ClearAllOpenErrorPrompts();
        Engine.Step(Frame);
        Assert.False(ErrorManager.Instance.GetIsPromptDisplayed());
    }

    /// <summary>
    /// The Menu button and Escape leave 2D for Menu2D; Escape and a 1.1 s gaze on the VR back
    /// button leave VR for 2D.
    /// </summary>
    [Theory]
    [InlineData(SceneType.GameScene2D, "menu", SceneType.Menu2D)]
    [InlineData(SceneType.GameScene2D, "escape", SceneType.Menu2D)]
    [InlineData(SceneType.GameSceneVR, "escape", SceneType.GameScene2D)]
    [InlineData(SceneType.GameSceneVR, "gaze", SceneType.GameScene2D)]
    public void SceneButtons_GoUpOneLevel_CarryingThePayload(SceneType scene, string press, SceneType expected)
    {
        Engine.Reset();
        Boot(scene);
        if (press == "menu") Engine.Click(Engine.GetField<Button>(ui, "Btn2D_Menu2D"));
        if (press == "escape") Engine.PressKey(KeyCode.Escape);
        if (press == "gaze") Engine.GetField<GazeListener>(ui, "BtnVR_GameScene2D").TakeFocus();
        if (press == "gaze") Engine.Run(1.1f, Frame);
        AssertSwitched(expected, expected == SceneType.Menu2D ? "Menu2D" : "Reef");
    }

    [Fact]
    public void CameraFog_IsOffWhileItsCameraRenders_AndRestoredAfter()
    {
        Engine.Reset();
        GameObject cam = null;
        // The scene holds only a camera with the fog controller and a render event dispatcher.
        Engine.RegisterScene("Fog", () => cam = Go("Cam", null, typeof(Camera), typeof(CameraFogController), typeof(TALROVANRenderEventDispatcher)));
        Engine.LoadScene("Fog");
        RenderSettings.fog = true;
        bool? seen = null;
        // Records the fog setting at the camera's pre-render point: it must be off there and back
        // on after the frame.
        cam.GetComponent<TALROVANRenderEventDispatcher>().PreRender += () => seen = RenderSettings.fog;
        Engine.Step();
        Assert.False(seen);
        Assert.True(RenderSettings.fog);
    }

    [Fact]
    public void ScreenHelper_GivesCentimetres_KeepsTheFirstSizes_AndTakesOverrides()
    {
        Engine.Reset();
        // 1000x500 at 300 dpi is 3.333 x 1.667 inches, 8.4667 x 4.2333 cm, which the rounded call
        // gives as 8.5 and 4.2.
        Engine.SetScreen(1000, 500, 300);
        Vector2 rounded = ScreenHelper.GetScreenSizeCM(true);
        Assert.Equal(8.5f, rounded.x, 4);
        Assert.Equal(4.2f, rounded.y, 4);
        // Doubling both pixels and dpi keeps the first measured width of 8.4667 cm, while the
        // resolution ratio reads 2000/1000 = 2.
        Engine.SetScreen(2000, 1000, 600);
        Assert.Equal(8.4667f, ScreenHelper.GetScreenSizeCM().x, 3);
        Assert.Equal(2f, ScreenHelper.GetResolutionChangedRatio());
        // Overriding with 1270x635 at 254 dpi gives 5 x 2.5 inches, 12.7 x 6.35 cm.
        ScreenHelper.OverrideOrigionalScreenSizes(1270, 635, 254);
        Assert.Equal(12.7f, ScreenHelper.GetScreenSizeCM().x, 3);
        Assert.Equal(6.35f, ScreenHelper.GetScreenSizeCM().y, 3);
    }
}
