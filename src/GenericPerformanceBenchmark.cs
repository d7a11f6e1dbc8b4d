using System;
using UnityEngine;

/// <summary>
/// Measures how long frames take: after Execute, each Update counts one frame's unscaled delta
/// time until frameCount frames are counted, then reports their average in milliseconds.
/// </summary>
public class GenericPerformanceBenchmark : MonoBehaviour
{
    [SerializeField]
    private int frameCount = 60;

    private Action<float> onComplete;
    private Action<float> onProgress;

    private bool running;
    private int framesMeasured;
    private float totalTime;

    /// <summary>
    /// Starts a run, restarting one in progress. onProgress gets 0 at once and then the share of
    /// frames measured after each frame; onComplete gets the average frame time in milliseconds.
    /// </summary>
    public void Execute(Action<float> onComplete, Action<float> onProgress)
    {
        this.onComplete = onComplete;
        this.onProgress = onProgress;

        framesMeasured = 0;
        totalTime = 0f;
        running = true;

        onProgress(0f);
    }

    private void Update()
    {
        if (!running)
        {
            return;
        }

        totalTime += Time.unscaledDeltaTime;
        framesMeasured++;

        int framesToMeasure = Mathf.Max(1, frameCount);
        onProgress((float)framesMeasured / framesToMeasure);

        if (framesMeasured >= framesToMeasure)
        {
            running = false;
            onComplete(totalTime / framesMeasured * 1000f);
        }
    }
}
