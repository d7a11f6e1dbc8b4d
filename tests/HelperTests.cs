/*
 * Exercises small scene helpers one at a time, each test building its objects in a scene through
 * the Scene, Add and Child helpers imported from CreatureTests and then stepping simulated time
 * through Engine. Fields are set by name with Engine.SetField inside the scene callback, before
 * the engine runs any frame. Checks cover movement and animation of scene props, render settings
 * and materials, animation lookup by partial name, input switching and the version label.
 */
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static CreatureTests;

public class HelperTests
{
    /// <summary>
    /// The MainCamera tag makes this camera Camera.main for helpers that look it up.
    /// </summary>
    static Camera Cam()
    {
        var c = Add<Camera>("Cam");
        c.tag = "MainCamera";
        return c;
    }

    static void Near(Vector3 e, Vector3 a) { Assert.True(Vector3.Distance(e, a) < 0.01f, a.ToString()); }

    [Fact]
    public void HeightPanner_NewOffsetEachPeriod()
    {
        Transform p = null;
        Scene(() =>
        {
            var par = new GameObject("P").transform;
            par.position = Vector3.up * 10;
            p = Child("Pan", par);
            var pan = p.gameObject.AddComponent<SimpleHeigthPanner>();
            // With an 8 s period nothing moves in the first 7.9 s; after that each period sets a
            // new whole-number offset, expected in -3 to 2, from the parent's height of 10.
            Engine.SetField(pan, "timerMax", 8f);
            Engine.SetField(pan, "HeigthOffsetRandomization", 1f);
        });
        // A fixed seed makes the two offsets repeatable, and the test expects them to differ.
        Engine.SeedRandom(3);
        Engine.Run(7.9f, 0.1f);
        Assert.Equal(10f, p.position.y);
        var k = new float[2];
        for (int i = 0; i < 2; i++)
        {
            Engine.Run(8f, 0.1f);
            k[i] = p.position.y - 10f;
            Assert.Equal(Mathf.Round(k[i]), k[i], 2);
            Assert.InRange(k[i], -3.01f, 2.01f);
        }
        Assert.NotEqual(Mathf.Round(k[0]), Mathf.Round(k[1]));
    }

    [Fact]
    public void WaterTarget_FollowsViewWhileNodeReached()
    {
        SimpleWatertagetLimit w = null;
        var n = new NavigationNode[2];
        Camera cam = null;
        Scene(() =>
        {
            cam = Cam();
            cam.transform.rotation = Quaternion.Euler(-30, 90, 0);
            for (int i = 0; i < 2; i++)
            {
                var g = new GameObject("N");
                g.SetActive(false);
                n[i] = g.AddComponent<NavigationNode>();
            }
            w = Add<SimpleWatertagetLimit>("Water");
            w.transform.position = new Vector3(5, 0, 5);
            Engine.SetField(w, "NavigationNodeTarget", n[0]);
            Engine.SetField(w, "limitXAxis", true);
            Engine.SetField(w, "xLimitMax", 10f);
        });
        var d = WorldEventDispatcher.Instance;
        Engine.Run(0.5f, 0.05f);
        Near(new Vector3(5, 0, 5), w.transform.position);
        // Completed then Clicked on the target node make the water follow the view: with x limited
        // to 10 it is expected at (10,12.5,0) facing along the camera, and a click on another node
        // sends it back to (5,0,5).
        d.DispatchEvent(WorldEventType.NavigationNode_Completed, n[0]);
        d.DispatchEvent(WorldEventType.NavigationNode_Clicked, n[0]);
        Engine.Run(2f, 0.05f);
        Near(new Vector3(10, 12.5f, 0), w.transform.position);
        Assert.True(Vector3.Angle(cam.transform.forward, w.transform.forward) < 2f);
        d.DispatchEvent(WorldEventType.NavigationNode_Clicked, n[1]);
        Engine.Run(2f, 0.05f);
        Near(new Vector3(5, 0, 5), w.transform.position);
    }

    [Fact]
    public void Orbiter_FasterBehindCamera_PosterOnWhenSeen()
    {
        Camera cam = null;
        Transform pivot = null, orb = null;
        PosterAnimationTrigger t = null;
        Scene(() =>
        {
            cam = Cam();
            var r = Add<RotationalOrbitter>("Pivot");
            pivot = r.transform;
            pivot.position = Vector3.forward * 10;
            orb = Add<MeshRenderer>("Orb").transform;
            orb.SetParent(pivot, false);
            orb.localPosition = Vector3.back * 5;
            Engine.SetField(r, "Orbitor", orb.gameObject);
            t = Add<PosterAnimationTrigger>("Trigger");
            t.Trexrenderer = orb.GetComponent<MeshRenderer>();
            t.GO = new GameObject("Anim");
            t.GO.SetActive(false);
        });
        // While the camera faces the pivot at z 10 it turns 5 degrees per second, the orb reads
        // 95, 90 more than its pivot, and the trigger switches its object on once the orb is seen.
        Engine.Run(1f, 0.1f);
        Assert.Equal(5f, pivot.eulerAngles.y, 2);
        Assert.Equal(95f, orb.eulerAngles.y, 2);
        Assert.True(t.GO.activeSelf);
        t.GO.SetActive(false);
        // With the camera turned away the pivot speeds to 15 degrees per second, from 5 to 20 in
        // one second, and the poster object stays off until the camera looks back.
        cam.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Run(1f, 0.1f);
        Assert.Equal(20f, pivot.eulerAngles.y, 2);
        Assert.False(t.GO.activeSelf);
        cam.transform.rotation = Quaternion.identity;
        Engine.Run(0.3f, 0.1f);
        Assert.True(t.GO.activeSelf);
    }

    [Fact]
    public void SolarSystem_PivotsTurnAtSpeedOverOrbit()
    {
        var p = new Transform[9];
        Transform sun = null;
        Scene(() =>
        {
            var s = Add<SolarSystem>("Solar");
            sun = new GameObject("Sun").transform;
            Engine.SetField(s, "Sun", sun);
            // With GlobalSpeed 90 and orbit i+1, pivot i turns 90/(i+1) degrees about z in one
            // second: 90 for Mercury, 45 for Venus, down to 10 for Neptune.
            Engine.SetField(s, "GlobalSpeed", 90f);
            string[] names = { "Mercury", "Venus", "Earth", "Moon", "Mars", "Jupiter", "Saturn", "Uranus", "Neptune" };
            for (int i = 0; i < 9; i++)
            {
                // The Moon's pivot hangs under Earth, index 2, instead of the sun.
                p[i] = Child(names[i], Child("Pivot", i == 3 ? p[2] : sun));
                p[i].localPosition = Vector3.right * (i + 1);
                Engine.SetField(s, names[i], p[i]);
                // Uranus's orbit field is spelled "uranusOrbit" in lower case.
                Engine.SetField(s, (i == 7 ? "uranus" : names[i]) + "Orbit", i + 1f);
            }
        });
        Engine.Run(1f, 0.1f);
        for (int i = 0; i < 9; i++) Assert.Equal(90f / (i + 1), p[i].parent.localEulerAngles.z, 2);
        // The Moon is expected to face the sun.
        Assert.True(Vector3.Angle(p[3].forward, sun.position - p[3].position) < 0.1f);
    }

    [Fact]
    public void WorldFade_FadesFromBlack_GetSetValues()
    {
        WorldFade wf = null;
        var mat = new Material((Shader)null);
        Scene(() =>
        {
            wf = Add<WorldFade>("Sky", typeof(MeshRenderer));
            wf.GetComponent<Renderer>().sharedMaterial = mat;
            Engine.SetField(wf, "atmosphereColor", Color.blue);
            Engine.SetField(wf, "GroundFogColor", Color.gray);
            Engine.SetField(wf, "fogStart", 10f);
            Engine.SetField(wf, "fogEnd", 100f);
        });
        // In the first 0.1 s the sky is still black with the stars fully shown.
        Engine.Step(0.1f);
        Assert.True(mat.GetColor("_atmosphere").b < 0.01f && mat.GetFloat("_Starscape") > 0.99f);
        // At 1 s the fog distances are set and the fog colour is partway from black toward grey;
        // by 4.1 s both colours reach their targets.
        Engine.Run(0.9f, 0.1f);
        Assert.Equal(new Vector2(10, 100), new Vector2(RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.InRange(RenderSettings.fogColor.r, 0.05f, 0.4f);
        Engine.Run(3.1f, 0.1f);
        Assert.Equal(Color.blue, mat.GetColor("_atmosphere"));
        Assert.Equal(Color.gray, RenderSettings.fogColor);
        mat.SetColor("_HorizonColor", Color.red);
        RenderSettings.fogEndDistance = 70;
        // getColorData stores the horizon colour and fog end, and setColorData puts them back
        // after both were changed.
        wf.getColorData();
        mat.SetColor("_HorizonColor", Color.black);
        RenderSettings.fogEndDistance = 1;
        wf.setColorData();
        Assert.Equal(Color.red, mat.GetColor("_HorizonColor"));
        Assert.Equal(70f, RenderSettings.fogEndDistance);
    }

    [Fact]
    public void LightDirection_WrittenToAllSkins()
    {
        TransformBasedLightDirection l = null;
        SkinnedMeshRenderer r1 = null, r2 = null;
        var shared = new Material((Shader)null);
        Scene(() =>
        {
            r1 = Add<SkinnedMeshRenderer>("Body");
            r1.sharedMaterials = new[] { shared, new Material((Shader)null) };
            r2 = Add<SkinnedMeshRenderer>("Head");
            r2.transform.SetParent(r1.transform);
            r2.sharedMaterial = shared;
            l = Add<TransformBasedLightDirection>("Light");
            l.target = r1.gameObject;
            // ForceApply writes Vector3.forward into the shared material while the scene is built.
            l.ForceApply();
        });
        Assert.Equal((Vector4)Vector3.forward, shared.GetVector("_LightDirection"));
        l.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Step();
        // In Unity, reading .materials and .material gives per-renderer copies, so after a 90
        // degree turn the copies hold right while the shared material keeps forward.
        foreach (var m in new[] { r1.materials[0], r1.materials[1], r2.material }) Near(Vector3.right, m.GetVector("_LightDirection"));
        Assert.Equal((Vector4)Vector3.forward, shared.GetVector("_LightDirection"));
    }

    [Theory]
    [InlineData("Moon", 2)]
    [InlineData("Jurassic", -1)]
    public void Scooter_CubemapOfActiveScene(string scene, int index)
    {
        var maps = new Cubemap[5];
        Renderer r = null;
        Scene(() =>
        {
            r = Add<MeshRenderer>("Scooter");
            r.sharedMaterial = new Material((Shader)null);
            // The object stays inactive while its fields are set, so the setter's start-up code
            // runs only once they are in place.
            r.gameObject.SetActive(false);
            var s = r.gameObject.AddComponent<ScooterReflectionSetter>();
            Engine.SetField(s, "renderer", r);
            string[] f = { "rocketGarden", "iss", "moon", "mars", "europa" };
            for (int i = 0; i < 5; i++) Engine.SetField(s, f[i] + "Texture", maps[i] = new Cubemap(1, TextureFormat.RGBA32, false));
            r.gameObject.SetActive(true);
        }, scene);
        // Scene "Moon" picks the third cubemap, moonTexture; "Jurassic" matches none, leaving no
        // reflection map.
        Assert.Same(index < 0 ? null : maps[index], r.material.GetTexture("_ReflectionMap"));
    }

    [Fact]
    public void AnimationHelper_PartialNames()
    {
        Animation a = null;
        Scene(() =>
        {
            a = Add<Animation>("A");
            // Each clip's length comes from its name's length, so Idle is 4, WalkFast 8 and Walk
            // 4.
            foreach (var c in new[] { "Idle", "WalkFast", "Walk" }) a.AddClip(Engine.MakeAnimationClip(c, c.Length), c);
        });
        // Matching ignores case and takes the first clip in insertion order, so "WALK" selects
        // WalkFast over Walk.
        var walk = AnimationHelper.PlayAnimationByPartialName(a, "WALK", WrapMode.Loop, 2f);
        Assert.True(walk.name == "WalkFast" && walk.enabled && walk.wrapMode == WrapMode.Loop && walk.speed == 2f);
        Engine.Run(0.5f, 0.1f);
        AnimationHelper.RewindAnimationByPartialName(a, "fast");
        Assert.Equal(0f, walk.time);
        var idle = AnimationHelper.BlendAnimationByPartialName(a, "dle", 0.5f, 0.6f, 0.2f, AnimationBlendMode.Additive);
        Engine.Run(0.3f, 0.1f);
        Assert.True(walk.enabled && idle.weight == 0.6f && idle.speed == 0.5f && idle.blendMode == AnimationBlendMode.Additive);
        AnimationHelper.CrossfadeAnimationByPartialName(a, "alk", 1f, 0.2f);
        Engine.Run(0.3f, 0.1f);
        Assert.True(walk.enabled && !idle.enabled);
        // "I" matches only Idle; "k" matches WalkFast first and leaves Walk at speed 1, so only
        // one clip changes.
        AnimationHelper.SetWrapModeByPartialName(a, "I", WrapMode.Once);
        AnimationHelper.SetAnimationSpeedByPartialName(a, "k", 3f);
        Assert.True(idle.wrapMode == WrapMode.Once && walk.speed == 3f && a["Walk"].speed == 1f);
        // Partial lookups give WalkFast's 8, or -1 when nothing matches; exact lookups are
        // case-sensitive, so "walk" gives -1.
        Assert.Equal(new[] { 8f, -1f, 4f, -1f }, new[] { AnimationHelper.GetDurationByPartialName(a, "walk"), AnimationHelper.GetDurationByPartialName(a, "run"),
            AnimationHelper.GetDurationByName(a, "Walk"), AnimationHelper.GetDurationByName(a, "walk") });
    }

    [Fact]
    public void InputHelper_SwitchesOffAndOn()
    {
        Button b = null;
        int clicks = 0;
        Scene(() =>
        {
            Add<EventSystem>("ES");
            b = Add<Button>("B", typeof(RectTransform));
            b.onClick.AddListener(() => clicks++);
        });
        Engine.Step();
        // Turning input off makes the button non-interactable and clears EventSystem.current, so
        // the click is lost; turning it back on lets the next click count.
        InputHelper.SetEventSystemState(false);
        Engine.Click(b);
        Assert.False(b.interactable || EventSystem.current || clicks > 0);
        InputHelper.SetEventSystemState(true);
        Engine.Click(b);
        Assert.True(b.interactable && EventSystem.current && clicks == 1);
    }

    [Fact]
    public void VersionText_ShowsBuild()
    {
        Text t = null;
        Scene(() => t = Add<VersionTextView>("V").GetComponent<Text>());
        Engine.Step();
        Assert.Equal("Version 1.0.0 (0)\n2026-12-14", t.text);
    }
}
