using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// keeps track of an average render time of a couple of frames for the current device
/// this value is used for automatically adjusting the rendering quality
/// </summary>
public class DevicePerformanceIndicator : MonoBehaviour
{
    private GenericPerformanceBenchmark benchmark;

    //How many shots for the benchmark should be taken at the start of the app?
    [SerializeField]
    private int StartupRenderCounts = 3;

    //The total average render time of the app for this device
    public static float AverageFrameRenderTime { get; private set; }

    //Current benchmark done or average render time available?
    public bool Ready { get; private set; }

    //Current benchmark progress
    public static float BenchmarkProgress { get; private set; }

    //Signal emitted when benchmark is done and is the average render time is available
    public Action BenchmarkDoneSignal;

    //Signal emitted when no benchmark is run because we reach the max benchmark runs
    public Action BenchmarkSkippedSignal;

    void Awake()
    {
        benchmark = GetComponentInChildren<GenericPerformanceBenchmark>();

        // Are there earlier benchmark results available?
        int count = PlayerPrefs.GetInt("PerfBench_Count", 0);
        // Results are kept as a running total and count; e.g. 3 runs totalling 45 ms average 15
        // ms.
        float timeMS = PlayerPrefs.GetFloat("PerfBench_TotalMS", 0);
        // With no saved results the static average keeps its current value.
        if (timeMS > 0 && count > 0)
        {
            AverageFrameRenderTime = timeMS / count;
        }

        // One benchmark runs per launch until StartupRenderCounts results are stored; with 3, each
        // of the first three launches runs one.
        if (count < StartupRenderCounts)
        {
            //start benchmark for the first couple of shots at the app's launch
            StartNewBenchmark();
        }
        else
        {
            //use saved values from previous benchmark
            Ready = true;
            BenchmarkProgress = 1;

            // Raised inside Awake, so only handlers attached before this component's Awake receive
            // it.
            if (BenchmarkSkippedSignal != null)
                BenchmarkSkippedSignal();
                

            Debug.Log("DevicePerformanceIndicator skipped! AverageFrameRenderTime: " + AverageFrameRenderTime);
        }
    }

    void StartNewBenchmark()
    {
        // Without a benchmark child, no run starts and Ready stays false.
        if (benchmark != null)
        {
            benchmark.Execute(OnBenchmarkComplete, OnBenchmarkProgressUpdate);
        }
    }

    void OnBenchmarkProgressUpdate(float progress)
    {
        BenchmarkProgress = progress;
    }

    void OnBenchmarkComplete(float renderTimeMS)
    {
        // save results for future use
        int count = PlayerPrefs.GetInt("PerfBench_Count", 0);
        count++;
        PlayerPrefs.SetInt("PerfBench_Count", count);

        float timeMS = PlayerPrefs.GetFloat("PerfBench_TotalMS", 0);
        timeMS += renderTimeMS;
        PlayerPrefs.SetFloat("PerfBench_TotalMS", timeMS);

        AverageFrameRenderTime = timeMS / count;

        Ready = true;

        BenchmarkProgress = 1;

        if (BenchmarkDoneSignal != null)
            BenchmarkDoneSignal();

        Debug.Log("DevicePerformanceIndicator completed! AverageFrameRenderTime: " + AverageFrameRenderTime);
    }

    [ContextMenu("Clear Keys")]
    void ClearKeys()
    {
        // Deleting both keys makes the next launch benchmark again.
        PlayerPrefs.DeleteKey("PerfBench_Count");
        PlayerPrefs.DeleteKey("PerfBench_TotalMS");
    }
}
