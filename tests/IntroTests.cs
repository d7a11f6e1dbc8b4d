/*
 * Checks the intro scene against a scripted engine: the first-launch benchmark and its stored
 * averages, the fades before the continue button and after it, the companion-app button, and the
 * post-processing fallback. IntroScene registers scene factories that build the object tree and
 * wire private fields by name. Each test then resets the engine, loads a scene and advances
 * simulated time with Run or Step. PlayerPrefs carry the benchmark count and total between
 * launches unless Reset clears them.
 */
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class IntroTests
{
    /// <summary>
    /// Reassigned each time the Intro factory runs, so after Engine.Reset and LoadScene they point
    /// at the newest scene's objects.
    /// </summary>
    private DevicePerformanceIndicator perf;
    private IntroView intro;
    private CanvasGroup load, screen;
    private Button button;
    private Text text;
    private Transform bar;
    private AudioSource ambience;
    private ButtonAnimated other;

    /// <summary>
    /// Creates a named child object under parent (null gives a root object) and returns the added
    /// component.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    // The intro as its scene file holds it: the continue screen is the intro canvas, kept across the load.
    private void IntroScene(bool perfFirst = true)
    {
        // The factory runs on every LoadScene("Intro"); perfFirst only moves the indicator's
        // creation before or after the intro objects, and the theory below expects the same
        // outcome either way.
        Engine.RegisterScene("Intro", () =>
        {
            new GameObject("EventSystem", typeof(EventSystem));
            if (perfFirst) Perf();
            screen = new GameObject("Intro", typeof(Canvas)).AddComponent<CanvasGroup>();
            var launcher = screen.gameObject.AddComponent<ExternalAppLauncher>();
            Engine.SetField(launcher, "androidStoreUrl", "market://app");
            Engine.SetField(launcher, "iosStoreUrl", "itms://app");
            ambience = Add<AudioSource>("Ambience", screen.transform);
            // A 60-second mono clip at 44100 Hz; 0.8 is the volume the fade-in must return to.
            ambience.clip = AudioClip.Create("amb", 44100 * 60, 1, 44100, false);
            ambience.volume = 0.8f;
            load = Add<CanvasGroup>("Load", screen.transform);
            var progress = Add<ProgressBarView>("Progress", load.transform);
            var image = Add<Image>("Bar", progress.transform);
            bar = image.transform;
            Engine.SetField(progress, "bar", image);
            button = Add<Button>("Continue", screen.transform);
            // The button starts locked and its text hidden; the test expects both to turn on only
            // after the load screen fades.
            button.interactable = false;
            text = Add<Text>("Text", button.transform);
            text.gameObject.SetActive(false);
            other = Add<ButtonAnimated>("OtherApp", screen.transform);
            if (!perfFirst) Perf();
            intro = screen.gameObject.AddComponent<IntroView>();
            Engine.SetField(intro, "loadScreen", load);
            Engine.SetField(intro, "continueScreen", screen);
            Engine.SetField(intro, "continueButton", button);
            Engine.SetField(intro, "continueText", text);
            Engine.SetField(intro, "otherAppButton", other);
            // The view reads the benchmark through this field, so Perf must have run before this
            // line in both orderings.
            Engine.SetField(intro, "performanceBenchmark", perf);
        });
        Engine.RegisterScene("Menu2D", () => new GameObject("Menu"));
    }

    private void Perf()
    {
        perf = new GameObject("Perf").AddComponent<DevicePerformanceIndicator>();
        // With frameCount 10 and 0.02 s steps, the benchmark takes 0.2 s and each frame counts as
        // 20 ms.
        Engine.SetField(Add<GenericPerformanceBenchmark>("Bench", perf.transform), "frameCount", 10);
    }

    [Fact]
    public void FirstLaunch_BenchmarkThenContinueLoadsMenuAndFadesIntroOut()
    {
        Engine.Reset();
        IntroScene();
        Engine.LoadScene("Intro");
        Engine.Run(0.1f, 0.02f);
        // Five of ten frames after 0.1 s, so the bar is at 0.5.
        Assert.Equal(0.5f, bar.localScale.x, 3);
        Assert.True(load.gameObject.activeSelf);
        Engine.Run(0.1f, 0.02f);
        // One run stored: count 1, total 20 ms, average 20 ms, and the bar is full.
        Assert.Equal(1, PlayerPrefs.GetInt("PerfBench_Count"));
        Assert.Equal(20f, PlayerPrefs.GetFloat("PerfBench_TotalMS"), 3);
        Assert.Equal(20f, DevicePerformanceIndicator.AverageFrameRenderTime, 3);
        Assert.Equal(1f, bar.localScale.x);

        // The load screen fades during the next second while the ambience stays muted; the
        // ambience then climbs back to 0.8 as the button unlocks.
        Engine.Run(0.5f, 0.05f);
        Assert.InRange(load.alpha, 0.01f, 0.99f);
        Assert.Equal(0f, ambience.volume);
        Engine.Run(0.5f, 0.05f);
        Assert.False(load.gameObject.activeSelf);
        Assert.False(button.interactable);
        Assert.InRange(ambience.volume, 0.05f, 0.79f);
        Engine.Run(1.5f, 0.05f);
        Assert.True(button.interactable);
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal(0.8f, ambience.volume, 3);

        Engine.Click(button);
        // The menu becomes active while the intro canvas and its audio survive the load, then fade
        // and the canvas is destroyed.
        Engine.Step(0.05f);
        Assert.Equal("Menu2D", SceneManager.GetActiveScene().name);
        Assert.False(button.interactable);
        Assert.False(other.enabled);
        Assert.True(screen && ambience);
        Engine.Run(0.6f, 0.05f);
        Assert.InRange(screen.alpha, 0.01f, 0.99f);
        Assert.Equal(0f, ambience.volume, 3);
        Engine.Run(0.5f, 0.05f);
        Assert.False(screen);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(3, true, true)]
    [InlineData(3, false, true)]
    [InlineData(2, true, false)]
    public void StoredRuns_SkipBenchmarkOnceStartupCountIsReached(int stored, bool perfFirst, bool skips)
    {
        Engine.Reset();
        // The stored total is count × 30 ms, so the average read at load is 30 ms whatever the
        // count.
        PlayerPrefs.SetInt("PerfBench_Count", stored);
        PlayerPrefs.SetFloat("PerfBench_TotalMS", stored * 30f);
        IntroScene(perfFirst);
        Engine.LoadScene("Intro");
        Assert.Equal(30f, DevicePerformanceIndicator.AverageFrameRenderTime, 3);
        Assert.Equal(!skips, load.gameObject.activeSelf);
        Engine.Step(0.05f);
        // With the benchmark skipped, the bar is already full; otherwise one 0.05 s step fills one
        // of ten frames, giving 0.1.
        Assert.Equal(skips ? 1f : 0.1f, bar.localScale.x, 3);
        Engine.Run(1f, 0.05f);
        Assert.Equal(skips, button.interactable);
        // A skipped run leaves the count alone; a run that benchmarks adds one.
        Assert.Equal(skips ? stored : stored + 1, PlayerPrefs.GetInt("PerfBench_Count"));
    }

    [Fact]
    public void Benchmark_RunsAverageOverLaunches()
    {
        Engine.Reset();
        // Each launch adds its average to the stored total: 20 ms, then 40 ms, average 30 ms.
        IntroScene();
        Engine.LoadScene("Intro");
        Engine.Run(0.2f, 0.02f);
        // keepPlayerPrefs keeps the first run's count 1 and total 20 ms for the second launch.
        Engine.Reset(keepPlayerPrefs: true);
        IntroScene();
        Engine.LoadScene("Intro");
        Assert.Equal(20f, DevicePerformanceIndicator.AverageFrameRenderTime, 3);
        // 0.04 s steps make this run average 40 ms, so the total is 60 over 2 runs, an average of
        // 30.
        Engine.Run(0.4f, 0.04f);
        Assert.Equal(2, PlayerPrefs.GetInt("PerfBench_Count"));
        Assert.Equal(30f, DevicePerformanceIndicator.AverageFrameRenderTime, 3);
    }

    [Theory]
    [InlineData(RuntimePlatform.Android, "market://app")]
    [InlineData(RuntimePlatform.IPhonePlayer, "itms://app")]
    public void CompanionAppButton_OpensPlatformStoreOnlyAfterFirstSecond(RuntimePlatform platform, string url)
    {
        Engine.Reset();
        // Sets the runtime platform, which decides which store URL the launcher opens.
        Engine.SetPlatform(platform, false);
        IntroScene();
        Engine.LoadScene("Intro");
        // A click at 0.5 s opens nothing; by 1.1 s the button responds, opens one URL and dips in
        // scale before returning to 1 within 0.3 s.
        Engine.Step(0.5f);
        Engine.Click(other.GetComponent<Button>());
        Assert.Empty(Engine.OpenedUrls);
        Engine.Step(0.6f);
        Engine.Click(other.GetComponent<Button>());
        Assert.Equal(new[] { url }, Engine.OpenedUrls);
        Engine.Step(0.05f);
        Assert.InRange(other.transform.localScale.x, 0.85f, 0.999f);
        Engine.Run(0.3f, 0.05f);
        Assert.Equal(1f, other.transform.localScale.x, 3);
    }

    [Theory]
    [InlineData(90f, null, LogType.Log, true)]
    [InlineData(60f, "RenderTexture format unsupported", LogType.Error, true)]
    [InlineData(60f, "Shader is not supported on this platform", LogType.Warning, false)]
    [InlineData(60f, "Missing texture", LogType.Error, false)]
    public void PostProcessing_ReplacedByVignetteWhenSlowOrUnsupported(float totalMs, string log, LogType type, bool replaced)
    {
        Engine.Reset();
        // Three stored runs: a total of 90 gives an average of 30 ms, treated as slow, and 60
        // gives 20 ms.
        PlayerPrefs.SetInt("PerfBench_Count", 3);
        PlayerPrefs.SetFloat("PerfBench_TotalMS", totalMs);
        TALROVANStereoRender stereo = null;
        Engine.RegisterScene("VR", () =>
        {
            new GameObject("Perf").AddComponent<DevicePerformanceIndicator>();
            var rig = new GameObject("Rig").AddComponent<DisablePostProcessLowFPS>();
            stereo = Add<TALROVANStereoRender>("Camera", rig.transform);
            var post = stereo.gameObject.AddComponent<PostProcessingBehaviour>();
            post.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            post.profile.bloom.enabled = true;
        });
        Engine.LoadScene("VR");
        Engine.Step(0.05f);
        // The log is raised between two frames so the component sees it while running; only the
        // RenderTexture error leads to replacement here.
        if (type == LogType.Exception) Debug.LogException(new System.Exception(log));
        else if (type == LogType.Error) Debug.LogError(log);
        else if (type == LogType.Warning) Debug.LogWarning(log);
        Engine.Step(0.05f);

        // Replacement must swap the profile on the one existing behaviour, not add a second one:
        // bloom off, vignette on at 0.1.
        PostProcessingBehaviour[] posts = stereo.GetComponents<PostProcessingBehaviour>();
        Assert.Single(posts);
        PostProcessingProfile profile = posts[0].profile;
        Assert.Equal(!replaced, profile.bloom.enabled);
        Assert.Equal(replaced, profile.vignette.enabled);
        if (replaced) Assert.Equal(0.1f, profile.vignette.settings.intensity);
    }
}
