/*
 * Checks the narrator and its video feed in a scripted scene: when the narrator leaves its
 * off-screen anchor, talks, stops and flies home, and how the feed opens, types its texts and
 * collapses. Build must run first in each test. It places both anchors, wires them and the feed
 * texts into private fields, and steps one frame so component start-up has run before the Animator
 * and AudioSource are read. A Recorder collects the world events the narrator raises, and Fire
 * sends scene-change events so the tests can check how the narrator reacts to a fade-out and a
 * later load.
 */
using System.Collections.Generic;
using CYTELIX.SceneTransitions;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CreatureTests;

public class NarratorTests
{
    /// <summary>
    /// Registers itself in Awake, so it hears only events raised after Build's first step, and
    /// keeps the event types in arrival order.
    /// </summary>
    public class Recorder : MonoBehaviour, IWorldEventListener
    {
        public List<WorldEventType> Events = new List<WorldEventType>();
        void Awake() { WorldEventDispatcher.Instance.RegisterListener(this); }
        public void NotifyWorldEvent(WorldEventType t, MonoBehaviour s, object a) { Events.Add(t); }
    }

    /// <summary>
    /// Set by Build and read by every test; xUnit creates a new instance for each test, so nothing
    /// carries over between them.
    /// </summary>
    Narrator n; GameObject off; Animator anim; AudioSource src; Recorder rec; VideoFeed feed; Text title, desc;

    void Build()
    {
        Scene(() =>
        {
            // The on-screen anchor lies 20 units left of the off-screen one, which is why the
            // tests judge flying in and out by the x position alone.
            var on = new GameObject("On"); on.transform.position = new Vector3(0, 0, 10);
            off = new GameObject("Off"); off.transform.position = new Vector3(20, 0, 10);
            n = Add<Narrator>("Narrator", typeof(Animator), typeof(AudioSource));
            Engine.SetField(n, "onScreenAnchor", on); Engine.SetField(n, "offScreenAnchor", off);
            rec = Add<Recorder>("Rec");
            // The feed's designed size; the feed test expects the width to start at zero and grow
            // back to this 400.
            feed = Add<VideoFeed>("Feed", typeof(RectTransform), typeof(CanvasGroup));
            ((RectTransform)feed.transform).sizeDelta = new Vector2(400, 200);
            Engine.SetField(feed, "titleText", title = Add<Text>("Title"));
            Engine.SetField(feed, "descriptionText", desc = Add<Text>("Desc"));
        });
        Engine.Step(0.05f);
        anim = n.GetComponent<Animator>();
        src = n.GetComponent<AudioSource>();
    }

    static AudioClip Line(float s) { return Clip("line", s); }
    bool Talks { get { return anim.GetBool("IsTalking"); } }
    /// <summary>
    /// True only while the narrator hangs under the off-screen anchor at exactly its local origin.
    /// </summary>
    bool Parked { get { return n.transform.parent == off.transform && n.transform.localPosition == Vector3.zero; } }

    [Fact]
    public void Narrator_FliesInTalksAndParks()
    {
        Build();
        Assert.True(Parked);
        // The second argument delays speech: at 0.4 s the narrator is still flying in and silent,
        // by 0.6 s it talks, and the 1 s clip has ended before 1.6 s. StartTalk is raised at once,
        // before speech begins.
        n.StartNarrator(Line(1f), 0.5f);
        Assert.Equal(new[] { WorldEventType.Narrator_StartTalk }, rec.Events);
        Engine.Run(0.4f, 0.05f);
        Assert.True(n.transform.parent == null && n.transform.position.x < 18f && !Talks);
        Engine.Run(0.2f, 0.05f);
        Assert.True(Talks && src.isPlaying);
        Engine.Run(1f, 0.05f);
        Assert.False(Talks || src.isPlaying);
        Assert.Equal(WorldEventType.Narrator_StopTalking, rec.Events[1]);
        // After stopping it lingers near the on-screen anchor for almost a second, then must be
        // parked again within 4 s.
        Engine.Run(0.9f, 0.05f);
        Assert.True(n.transform.position.x < 5f);
        Assert.True(Engine.RunUntil(() => Parked, 4f, 0.05f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Narrator_NoClip_Restart_InactiveStop()
    {
        Build();
        // A null clip raises no events and leaves the narrator parked.
        n.StartNarrator(null, 0.1f);
        Engine.Run(0.5f, 0.05f);
        Assert.True(Parked && rec.Events.Count == 0);
        n.StartNarrator(Line(0.5f), 0.1f);
        Engine.Run(0.7f, 0.05f);
        Assert.Equal(2, rec.Events.Count);
        n.StartNarrator(Line(5f), 0.1f);
        Engine.Run(3f, 0.05f);
        Assert.True(Talks && n.transform.position.x < 2f);
        // Stopping while the object is inactive must log no error, and the narrator is expected to
        // stay on screen once reactivated.
        n.gameObject.SetActive(false);
        n.StopNarrator();
        n.gameObject.SetActive(true);
        Engine.Run(3f, 0.05f);
        Assert.True(n.transform.position.x < 2f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void Narrator_SilentFromFadeOutToLoad()
    {
        Build();
        n.StartNarrator(Line(3f), 0.1f);
        Engine.Run(0.5f, 0.05f);
        // From the fade-out event until AfterSceneLoad, talking stops at once and new
        // StartNarrator calls stay silent.
        Fire(SceneChangeEventType.BeforeFadeOut);
        Assert.False(Talks || src.isPlaying);
        n.StartNarrator(Line(3f), 0.1f);
        Engine.Run(0.5f, 0.05f);
        Assert.False(Talks || src.isPlaying);
        Fire(SceneChangeEventType.AfterSceneLoad);
        n.StartNarrator(Line(3f), 0.1f);
        Engine.Run(0.5f, 0.05f);
        Assert.True(Talks && src.isPlaying);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void VideoFeed_TypesInAndStops(bool fadeOut)
    {
        Build();
        var rt = (RectTransform)feed.transform;
        var group = feed.GetComponent<CanvasGroup>();
        Assert.True(rt.sizeDelta == Vector2.zero && !title.gameObject.activeSelf);
        // The 9 s clip outlasts the test window, so only the fade-out can close the feed; the 3.5
        // s clip, after its 0.1 s delay, ends at 3.6 s and closes the feed itself.
        n.StartNarrator(Line(fadeOut ? 9f : 3.5f), "Jurassic", "A tyrant lizard", 0.1f);
        Engine.Run(0.3f, 0.05f);
        Assert.True(group.alpha > 0f && rt.sizeDelta.x > 0f);
        Assert.Equal("", title.text);
        Engine.Run(0.6f, 0.05f);
        // The title is typed first: at 0.9 s it is complete while the description is still empty.
        Assert.Equal("Jurassic|", title.text + "|" + desc.text);
        Engine.Run(2.7f, 0.05f);
        Assert.Equal("A tyrant lizard", desc.text);
        Assert.True(group.alpha == 1f && Mathf.Abs(rt.sizeDelta.x - 400f) < 0.1f);
        if (fadeOut) Fire(SceneChangeEventType.BeforeFadeOut);
        // In both cases the feed collapses to zero size and full transparency and hides the title
        // within 0.8 s.
        Engine.Run(fadeOut ? 0.7f : 0.8f, 0.05f);
        Assert.True(rt.sizeDelta == Vector2.zero && group.alpha == 0f && !title.gameObject.activeSelf);
    }
}
