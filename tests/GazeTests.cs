/*
 * Checks gaze selection with a GazeCaster on a main camera and listeners made by Listener, each of
 * which logs its signals as "name.in", ".out", ".done" and ".rec" into a shared list. Scene resets
 * the engine and builds the camera plus the test's objects inside a scene callback. Look turns the
 * camera to a yaw and runs simulated time in 0.05 s frames, and Log returns and clears the list so
 * each assertion sees only the latest events. The first test covers focus choice, fill, crosshair
 * and handover from parent to child; the second covers hold mode, animator, audio, the UI fallback
 * and the lock.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GazeTests
{
    /// <summary>
    /// Shared by every listener's handlers; Log empties it after each read.
    /// </summary>
    List<string> log = new List<string>();
    GazeCaster eye;

    GazeListener Listener(string n, Vector3 pos, Transform parent = null)
    {
        // The sphere collider is what the caster's ray hits.
        var g = new GameObject(n, typeof(SphereCollider));
        g.transform.SetParent(parent);
        g.transform.position = pos;
        var l = g.AddComponent<GazeListener>();
        l.TakeFocusSignal.AddListener(() => log.Add(n + ".in"));
        l.GazeOutSignal.AddListener(() => log.Add(n + ".out"));
        l.GazeCompleteSignal.AddListener(() => log.Add(n + ".done"));
        l.GazeOutRecursiveSignal.AddListener(() => log.Add(n + ".rec"));
        return l;
    }

    void Scene(System.Action build)
    {
        Engine.Reset();
        Engine.RegisterScene("S", () =>
        {
            eye = new GameObject("Eye", typeof(Camera), typeof(GazeCaster)).GetComponent<GazeCaster>();
            eye.tag = "MainCamera";
            build();
        });
        Engine.LoadScene("S");
    }

    void Look(float yaw, float s) { eye.transform.rotation = Quaternion.Euler(0, yaw, 0); Engine.Run(s, 0.05f); }
    string Log() { var s = string.Join(" ", log); log.Clear(); return s; }
    /// <summary>
    /// Each image gets its own material because the crosshair writes _Value into the loader's
    /// material.
    /// </summary>
    static Image Img(string n, Transform p) { var i = new GameObject(n, typeof(Image)).GetComponent<Image>(); i.transform.SetParent(p); i.material = new Material(Shader.Find("x")); return i; }

    [Fact]
    public void CasterFocusesNearestListenerWhichFillsAndTheCrosshairFollows()
    {
        GazeListener a = null;
        Crosshair x = null;
        Image def = null, ld = null, f = null;
        Scene(() =>
        {
            x = new GameObject("X").AddComponent<Crosshair>();
            x.transform.SetParent(eye.transform);
            Engine.SetField(x, "defaultCrosshair", def = Img("D", x.transform));
            Engine.SetField(x, "focusedCrosshair", (f = Img("F", x.transform)).gameObject);
            Engine.SetField(x, "loaderImage", ld = Img("L", x.transform));
            // N is nearer at z 3 but not interactable, so A at z 5 is expected to win over it and
            // over B at z 8.
            Listener("N", new Vector3(0, 0, 3)).Interactable = false;
            a = Listener("A", new Vector3(0, 0, 5));
            Listener("B", new Vector3(0, 0, 8));
            Listener("Ch", new Vector3(5, 0, -5), Listener("C", new Vector3(5, 0, 0)).transform);
        });
        Look(0, 0.5f);
        Assert.Equal(a, eye.CurrentListener);
        // After 0.5 s the loader reads 0.4 to 0.5, and A completes by 1.5 s.
        Assert.InRange(ld.material.GetFloat("_Value"), 0.4f, 0.5f);
        Assert.Equal(Vector3.zero, def.transform.localScale);
        // The proximity distance 2.5 is half of A's distance 5, and the crosshair sits 0.01 in
        // front of it at 2.49.
        Assert.Equal(2.5f, eye.ProximityDistance, 4);
        Assert.Equal(2.49f, x.transform.localPosition.z, 4);
        Assert.Equal(0.4313f, x.transform.localScale.x, 4);
        Look(0, 1);
        Assert.Equal("A.in A.done", Log());
        // A 0.02 s glance away logs out and in again, and completion fires again within 0.2 s.
        eye.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Step(0.02f);
        eye.transform.rotation = Quaternion.identity;
        Engine.Run(0.2f, 0.02f);
        Assert.Equal(Vector3.one, f.transform.localScale);
        Assert.Equal("A.out A.in A.done", Log());
        // After 0.3 s away, A's percentage is expected at 0.4.
        Look(90, 0.3f);
        Assert.Equal(0.4f, a.FocusPercentage, 2);
        // At yaw 135 the ray points at Ch's (5,0,-5); the expected log has C taking focus first
        // and A's recursive signal before focus moves from C to its child Ch.
        Look(135, 0.5f);
        Assert.Equal("A.out C.in A.rec C.out Ch.in", Log());
        // Looking at nothing ends focus on Ch and sends recursive signals for C and Ch, and the
        // crosshair returns to its default look with the loader at 0.
        Look(180, 0.6f);
        Assert.Equal("Ch.out C.rec Ch.rec", Log());
        Assert.Equal(Vector3.one, def.transform.localScale);
        Assert.Equal(0f, ld.material.GetFloat("_Value"));
    }

    // The UI listener at the screen centre is gazed whenever no 3D listener is hit.
    [Fact]
    public void HoldModeRepeatsAnimatorAndAudioFollowUIIsTheFallbackAndLockFreezes()
    {
        GazeListener h = null, ui = null;
        GazeButtonAnimator anim = null;
        Scene(() =>
        {
            new GameObject("ES", typeof(EventSystem));
            ui = new GameObject("Ui", typeof(Image), typeof(GazeListener)).GetComponent<GazeListener>();
            ui.transform.position = new Vector3(960, 540, 0);
            ((RectTransform)ui.transform).sizeDelta = Vector2.one * 100;
            h = Listener("H", new Vector3(0, 0, 5));
            // In hold mode completion repeats while the gaze stays.
            Engine.SetField(h, "GazeAndHold", true);
            var mr = h.gameObject.AddComponent<MeshRenderer>();
            mr.material = new Material(Shader.Find("x"));
            Engine.SetField(anim = h.gameObject.AddComponent<GazeButtonAnimator>(), "meshRenderer", mr);
            var au = h.gameObject.AddComponent<GazeAudioListener>();
            foreach (var f in new[] { "onTakeFocusClip", "onGazeOutClip", "onGazeOutRecursiveClip" })
                Engine.SetField(au, f, AudioClip.Create(f, 1000, 1, 1000, false));
        });
        var mat = h.GetComponent<MeshRenderer>().material;
        var src = h.GetComponent<AudioSource>();
        Look(0, 0.55f);
        // The animator scales the focused object to 1.3 and copies the focus percentage into
        // _GazePercentage, and the audio listener plays the take-focus clip.
        Assert.Equal(Vector3.one * 1.3f, h.transform.localScale);
        Assert.Equal(h.FocusPercentage, mat.GetFloat("_GazePercentage"));
        Assert.Equal("onTakeFocusClip", src.clip.name);
        Look(0, 3.5f);
        // About 4 s of steady gaze logs "done" three times.
        Assert.Equal("H.in H.done H.done H.done", Log());
        // With no 3D listener hit the UI listener takes over; H shrinks back and plays its
        // recursive clip at full volume.
        Look(180, 1);
        Assert.Equal(ui, eye.CurrentListener);
        Assert.Equal(Vector3.one, h.transform.localScale);
        Assert.True(src.isPlaying && src.clip.name == "onGazeOutRecursiveClip" && src.volume == 1);
        // While locked the caster keeps its current listener even when looking at H.
        GazeCaster.SetLockState(true);
        Look(0, 0.5f);
        Assert.Equal(ui, eye.CurrentListener);
        GazeCaster.SetLockState(false);
        Look(0, 0.1f);
        Assert.Equal(h, eye.CurrentListener);
        // Look, glance away, look back: the log ends with H's recursive signal, refocus and
        // completion.
        Look(0, 0.5f);
        Look(180, 0.1f);
        Look(0, 1.5f);
        Assert.EndsWith("H.rec H.in H.done", Log());
        // Hide fades the material's _Alpha to 0 and Show back to 1 within 0.6 s.
        anim.Hide();
        Engine.Run(0.6f, 0.05f);
        Assert.Equal(0f, mat.GetFloat("_Alpha"));
        anim.Show();
        Engine.Run(0.6f, 0.05f);
        Assert.Equal(1f, mat.GetFloat("_Alpha"));
    }
}
