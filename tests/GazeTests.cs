using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class GazeTests
{
    private readonly ITestOutputHelper o;
    public GazeTests(ITestOutputHelper o) { this.o = o; }

    GazeCaster caster;
    Crosshair cross;
    List<string> log = new List<string>();

    GazeListener L(string name, Vector3 pos, Transform parent = null, bool hold = false)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        g.transform.position = pos;
        g.AddComponent<SphereCollider>();
        var l = g.AddComponent<GazeListener>();
        Engine.SetField(l, "GazeAndHold", hold);
        l.TakeFocusSignal.AddListener(() => log.Add(name + ".in"));
        l.GazeOutSignal.AddListener(() => log.Add(name + ".out"));
        l.GazeCompleteSignal.AddListener(() => log.Add(name + ".done"));
        l.GazeOutRecursiveSignal.AddListener(() => log.Add(name + ".rec"));
        return l;
    }

    [Fact]
    public void Scratch()
    {
        Engine.Reset();
        GazeListener a = null, b = null, c = null, child = null;
        Engine.RegisterScene("S", () =>
        {
            var eye = new GameObject("Eye", typeof(Camera));
            eye.tag = "MainCamera";
            caster = eye.AddComponent<GazeCaster>();
            var ch = new GameObject("Cross");
            ch.transform.SetParent(eye.transform);
            cross = ch.AddComponent<Crosshair>();
            var d = new GameObject("Def", typeof(Image)); var f = new GameObject("Foc"); var ld = new GameObject("Ld", typeof(Image));
            d.GetComponent<Image>().material = new Material(Shader.Find("x"));
            ld.GetComponent<Image>().material = new Material(Shader.Find("x"));
            Engine.SetField(cross, "defaultCrosshair", d.GetComponent<Image>());
            Engine.SetField(cross, "focusedCrosshair", f);
            Engine.SetField(cross, "loaderImage", ld.GetComponent<Image>());
            var n = L("N", new Vector3(0, 0, 3)); n.Interactable = false;
            a = L("A", new Vector3(0, 0, 5));
            b = L("B", new Vector3(0, 0, 8));
            c = L("C", new Vector3(5, 0, 0));
            child = L("Ch", new Vector3(5, 0, -5), c.transform);
        });
        Engine.LoadScene("S");
        Engine.Run(0.5f, 0.05f);
        o.WriteLine("cur " + caster.CurrentListener?.name + " fill " + a.FocusPercentage + " prox " + caster.ProximityDetected + " " + caster.ProximityDistance + " cross " + cross.transform.localPosition + " " + cross.transform.localScale);
        Engine.Run(1f, 0.05f);
        o.WriteLine("log " + string.Join(" ", log) + " fill " + a.FocusPercentage);
        caster.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Step(0.05f);
        o.WriteLine("cur " + caster.CurrentListener?.name + " log " + string.Join(" ", log));
        Engine.Run(0.25f, 0.05f);
        o.WriteLine("fill a " + a.FocusPercentage);
        caster.transform.rotation = Quaternion.Euler(0, 135, 0);
        Engine.Step(0.05f);
        o.WriteLine("cur " + caster.CurrentListener?.name + " log " + string.Join(" ", log));
        caster.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Run(1f, 0.05f);
        o.WriteLine("cur " + caster.CurrentListener?.name + " log " + string.Join(" ", log));
        o.WriteLine("errors " + string.Join("\n", Engine.Errors));
    }

    [Fact]
    public void Scratch2()
    {
        Engine.Reset();
        GazeListener ui = null, h = null;
        GazeButtonAnimator anim = null; GazeAudioListener au = null;
        Engine.RegisterScene("S", () =>
        {
            var eye = new GameObject("Eye", typeof(Camera));
            caster = eye.AddComponent<GazeCaster>();
            new GameObject("ES", typeof(EventSystem));
            var img = new GameObject("Btn", typeof(Image));
            img.transform.position = new Vector3(960, 540, 0);
            ((RectTransform)img.transform).sizeDelta = new Vector2(100, 100);
            ui = img.AddComponent<GazeListener>();
            ui.GazeCompleteSignal.AddListener(() => log.Add("ui.done"));
            h = L("H", new Vector3(0, 5, 0), null, true);
            var mr = h.gameObject.AddComponent<MeshRenderer>();
            mr.material = new Material(Shader.Find("x"));
            anim = h.gameObject.AddComponent<GazeButtonAnimator>();
            Engine.SetField(anim, "meshRenderer", mr);
            h.gameObject.AddComponent<AudioSource>();
            au = h.gameObject.AddComponent<GazeAudioListener>();
            Engine.SetField(au, "onTakeFocusClip", AudioClip.Create("in", 1000, 1, 1000, false));
            Engine.SetField(au, "onGazeOutClip", AudioClip.Create("out", 1000, 1, 1000, false));
            Engine.SetField(au, "onGazeOutRecursiveClip", AudioClip.Create("rec", 1000, 1, 1000, false));
        });
        Engine.LoadScene("S");
        Engine.Run(1.1f, 0.05f);
        o.WriteLine("cur " + caster.CurrentListener?.name + " log " + string.Join(" ", log));
        caster.transform.rotation = Quaternion.Euler(-90, 0, 0);
        Engine.Run(0.5f, 0.05f);
        var mr2 = h.GetComponent<MeshRenderer>();
        o.WriteLine("cur " + caster.CurrentListener?.name + " scale " + h.transform.localScale + " gp " + mr2.material.GetFloat("_GazePercentage") + " clip " + h.GetComponent<AudioSource>().clip?.name + h.GetComponent<AudioSource>().isPlaying);
        Engine.Run(3.5f, 0.05f);
        o.WriteLine("log " + string.Join(" ", log));
        GazeCaster.SetLockState(true);
        caster.transform.rotation = Quaternion.identity;
        Engine.Run(0.5f, 0.05f);
        o.WriteLine("locked cur " + caster.CurrentListener?.name);
        GazeCaster.SetLockState(false);
        Engine.Run(0.5f, 0.05f);
        o.WriteLine("cur " + caster.CurrentListener?.name + " scale " + h.transform.localScale + " clip " + h.GetComponent<AudioSource>().clip?.name + h.GetComponent<AudioSource>().isPlaying);
        anim.Hide(); Engine.Run(0.6f, 0.05f);
        o.WriteLine("alpha " + mr2.material.GetFloat("_Alpha") + " inter " + h.Interactable);
        anim.Show(); Engine.Run(0.6f, 0.05f);
        o.WriteLine("alpha " + mr2.material.GetFloat("_Alpha") + " inter " + h.Interactable);
        o.WriteLine("errors " + string.Join("\n", Engine.Errors));
    }
}
