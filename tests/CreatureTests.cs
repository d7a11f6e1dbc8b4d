/*
 * Tests creature movement by FreerangeFollower, bone following by FollowSpines, and sounds and
 * particles by AudioBehavior and FXParticle. Scene resets Engine and loads a freshly built scene.
 * Dino and Creature set serialized fields through Engine.SetField, and Creature stores its parts
 * in instance fields that Src and the sound tests read. Each test then steps frames and asserts on
 * transforms, audio sources, particle systems and Engine.Errors.
 */
using System.Collections.Generic;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using Xunit;

public class CreatureTests
{
    /// <summary>
    /// Resets Engine before registering the scene, so callers need no Reset of their own.
    /// </summary>
    internal static void Scene(System.Action build, string name = "G")
    {
        Engine.Reset();
        Engine.RegisterScene(name, () => build());
        Engine.LoadScene(name);
    }

    /// <summary>
    /// The clip lasts s seconds, mono at 44100 Hz; Clip("step", 0.3f) has 13230 samples.
    /// </summary>
    internal static AudioClip Clip(string n, float s) { return AudioClip.Create(n, (int)(44100 * s), 1, 44100, false); }
    internal static T Add<T>(string name, params System.Type[] t) where T : Component { return new GameObject(name, t).AddComponent<T>(); }

    internal static Transform Child(string name, Transform parent)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    internal static void Fire(SceneChangeEventType t) { SceneTransitionEventDispatcher.DispatchSceneChangeEvent(t, null); }

    /// <summary>
    /// The invert-axis flag follows in3d, and the target is a bare transform placed at the given
    /// point.
    /// </summary>
    static FreerangeFollower Dino(Vector3 target, bool in3d = false, bool bank = false)
    {
        var f = Add<FreerangeFollower>("Dino", typeof(Animator));
        Engine.SetField(f, "movementReference", Child("Hips", f.transform).gameObject);
        Engine.SetField(f, "creatureMovesin3Dspace", in3d);
        Engine.SetField(f, "invertAxis", in3d);
        Engine.SetField(f, "banking", bank);
        f.target = new GameObject("T").transform;
        f.target.position = target;
        return f;
    }

    [Fact]
    public void GroundCreature_TurnsCappedAndWalksForward()
    {
        FreerangeFollower f = null;
        Scene(() => f = Dino(new Vector3(20, 0, 0)));
        var t = f.transform;
        Engine.Run(1f, 0.05f);
        // Before AfterSceneLoad fires, the creature stays at the origin despite a second of
        // frames.
        Assert.Equal(Vector3.zero, t.position);
        Fire(SceneChangeEventType.AfterSceneLoad);
        // Each 0.05 s frame turns at most 2.5° (50°/s), moves roughly along the facing and stays
        // at height 0. Animator speed stays within 0.825 to 1.1, i.e. 0.55 times 1.5 to 2.
        for (int i = 0; i < 120; i++)
        {
            Vector3 p = t.position, fwd = t.forward;
            Engine.Step(0.05f);
            Assert.True(Vector3.Angle(fwd, t.forward) <= 50f * 0.05f + 0.01f);
            Assert.True(Vector3.Angle(t.position - p, t.forward) < 10f);
            Assert.Equal(0f, t.position.y, 4);
            Assert.InRange(f.GetComponent<Animator>().speed, 0.55f * 1.5f, 0.55f * 2f + 0.001f);
        }
        // A heading between 60 and 130 shows it has turned toward the target on +x, at yaw 90,
        // while staying upright.
        Assert.InRange(t.eulerAngles.y, 60f, 130f);
        Assert.Equal(0f, Vector3.Angle(t.up, Vector3.up), 2);
    }

    [Fact]
    public void Mover3D_Pitches_BankingStaysLevel()
    {
        Transform fish = null, bird = null;
        Scene(() =>
        {
            fish = Dino(new Vector3(0, 10, 20), true).transform;
            bird = Dino(new Vector3(20, 0, 0), false, true).transform;
        });
        Fire(SceneChangeEventType.AfterSceneLoad);
        Engine.Run(4f, 0.05f);
        Vector3 p = fish.position;
        Engine.Step(0.05f);
        // The fish climbs toward its raised target with an x angle of 300 to 350, i.e. 10 to 60°
        // nose up. The banking bird rolls 10 to 30° while staying at height 0.
        Assert.InRange(fish.eulerAngles.x, 300f, 350f);
        Assert.True(Vector3.Angle(fish.position - p, fish.forward) < 3f && p.y > 1f);
        Assert.InRange(bird.eulerAngles.z, 330f, 350f);
        Assert.Equal(0f, bird.position.y, 4);
    }

    /// <summary>
    /// Sets its local rotation on every Update, as an animation would, so FollowSpines must act on
    /// top of that pose.
    /// </summary>
    public class Pose : MonoBehaviour
    {
        public Quaternion Local;

        void Update()
        {
            transform.localRotation = Local;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Spines_FollowTargetBone(bool yOnly)
    {
        Transform bone = null, tgt = null;
        Scene(() =>
        {
            var fs = Add<FollowSpines>("Body");
            bone = Child("Bone", fs.transform);
            bone.gameObject.AddComponent<Pose>().Local = Quaternion.Euler(0, 0, 10);
            tgt = new GameObject("Target").transform;
            var data = new FollowSpineData();
            Engine.SetField(data, "lookAtObject", bone);
            Engine.SetField(data, "target", tgt);
            fs.UseYOnly = yOnly;
            fs.SpineDataList = new[] { data };
        });
        Engine.Run(0.5f, 0.05f);
        tgt.rotation = Quaternion.Euler(30, 60, 0);
        Engine.Step(0.05f);
        // One frame after the target turns, the bone's yaw is between 5 and 30, easing toward 60.
        Assert.InRange(bone.eulerAngles.y, 5f, 30f);
        Engine.Run(3f, 0.05f);
        // With Y only, the bone ends at yaw 60 and pitch 0; otherwise it takes the full target
        // rotation combined with its own 10° roll.
        if (yOnly) Assert.True(Mathf.Abs(bone.eulerAngles.y - 60f) + Mathf.Abs(Mathf.DeltaAngle(bone.eulerAngles.x, 0)) < 0.1f);
        else Assert.True(Quaternion.Angle(bone.rotation, tgt.rotation * Quaternion.Euler(0, 0, 10)) < 0.1f);
    }

    AudioBehavior ab;
    Transform[] feet = new Transform[4];
    Transform mouth;
    ParticleSystem dust;
    FXParticle fx;

    /// <summary>
    /// flags switches footsteps, vocal sounds, body sounds and particles together. Each foot gets a
    /// "Sole" child at (0,-1,i), and withMouth false leaves Mouth unset.
    /// </summary>
    void Creature(bool flags, bool withMouth = true)
    {
        Scene(() =>
        {
            ab = Add<AudioBehavior>("Dino");
            mouth = Child("Mouth", ab.transform);
            dust = Add<ParticleSystem>("Dust");
            string[] names = { "frontLeftFoot", "frontRightFoot", "rearLeftFoot", "rearRightFoot" };
            for (int i = 0; i < 4; i++)
            {
                feet[i] = Child(names[i], ab.transform);
                Child("Sole", feet[i]).localPosition = new Vector3(0, -1, i);
                Engine.SetField(ab, names[i], feet[i].gameObject);
            }
            ab.FootstepsAvailable = ab.VocalSoundsAvailable = ab.BodySoundsAvailable = ab.createParticles = flags;
            ab.ParticleSample = dust.gameObject;
            Engine.SetField(ab, "footsteps", new List<AudioClip> { Clip("step", 0.3f) });
            foreach (var f in new[] { "Roars", "Specials", "randoms" }) Engine.SetField(ab, f, new List<AudioClip> { Clip(f, 2) });
            foreach (var f in new[] { "Heartbeat", "Stomp", "BreathingLoop" }) Engine.SetField(ab, f, Clip(f, 1));
            if (withMouth) Engine.SetField(ab, "Mouth", mouth.gameObject);
            fx = ab.gameObject.AddComponent<FXParticle>();
            fx.FXparticlesystem = Add<ParticleSystem>("FX");
        });
        Engine.Step(0.05f);
    }

    AudioSource Src(Transform t) { return t.GetComponent<AudioSource>(); }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Sounds_SourcesAndEvents(bool flags)
    {
        Creature(flags);
        var sources = ab.GetComponentsInChildren<AudioSource>();
        // With the flags on, nine AudioSources are created under the creature; with them off,
        // none.
        Assert.Equal(flags ? 9 : 0, sources.Length);
        Engine.Run(1.2f, 0.05f);
        // Animation events are sent by name. FXParticleInit plays the FX system either way, and
        // with the flags off no event logs an error.
        foreach (var e in new[] { "SoundRoar", "SoundSpecial", "SoundRandom", "SoundImpact", "FXParticleInit" }) Engine.AnimationEvent(ab.gameObject, e);
        Assert.True(fx.FXparticlesystem.isPlaying);
        Assert.Empty(Engine.Errors);
        if (!flags) return;
        Assert.All(sources, s => Assert.Equal(1f, s.spatialBlend));
        var body = Src(ab.transform);
        Assert.True(body.isPlaying && body.loop && body.clip.name == "Heartbeat");
        // The breathing and special sources sit on "BreathingRef" and "specialRef" under the
        // mouth, the stomp source on "StompRef" under the body.
        Assert.True(Src(mouth.Find("BreathingRef")).isPlaying && Src(mouth.Find("specialRef")).isPlaying);
        Assert.True(Src(mouth).isPlaying && Src(mouth).clip.name == "randoms");
        var stomp = Src(ab.transform.Find("StompRef"));
        Assert.True(stomp.isPlaying && !stomp.loop);
        // Dust is placed at the first foot's sole.
        Assert.Equal(feet[0].GetChild(0).position, dust.transform.position);
    }

    [Fact]
    public void Sounds_WithoutMouth_RoarKeepsTheHeartbeat()
    {
        Creature(true, false);
        Engine.AnimationEvent(ab.gameObject, "SoundRoar");
        var s = ab.GetComponents<AudioSource>();
        // Without a mouth, the roar plays one-shot on the body's first source while the second
        // keeps looping the heartbeat.
        Assert.True(s[0].clip.name == "Roars" && !s[0].loop && s[1].clip.name == "Heartbeat" && s[1].loop && s[1].isPlaying);
    }

    [Fact]
    public void Footstep_OncePerTimeout()
    {
        Creature(true);
        Engine.Run(1f, 0.05f);
        var src = Src(feet[1]);
        // Moves the foot 0.4 to the right over two frames, ending at x.
        System.Action<float> step = x =>
        {
            feet[1].localPosition = Vector3.right * (x - 0.4f);
            Engine.Step(0.05f);
            feet[1].localPosition = Vector3.right * x;
            Engine.Step(0.05f);
        };
        // The first step plays its sound and puts dust at that sole, (0.1,-1,1). A second step at
        // once leaves the dust at 0.1, so no footstep fires within the timeout.
        step(0.1f);
        Assert.True(src.isPlaying && dust.isPlaying);
        Assert.Equal(new Vector3(0.1f, -1, 1), dust.transform.position);
        step(0.3f);
        Assert.Equal(0.1f, dust.transform.position.x, 4);
        // Once the 0.3 s clip has ended and the wait is over, the next step plays again and moves
        // the dust to x 0.5.
        Engine.Run(0.5f, 0.05f);
        Assert.False(src.isPlaying);
        step(0.5f);
        Assert.True(src.isPlaying);
        Assert.Equal(0.5f, dust.transform.position.x, 4);
    }
}
