/*
 * Calls ReplacePostProcess on the first TALROVANStereoRender among the children when the device's
 * average frame render time is above 25. It does so again each time Unity logs an error, exception
 * or assert saying something is not supported on this platform or a format is unsupported.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class DisablePostProcessLowFPS : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Removing the handler before adding it means this instance is subscribed at most once.
        Application.logMessageReceived -= OnLogFired;
        Application.logMessageReceived += OnLogFired;
        
        if(DevicePerformanceIndicator.AverageFrameRenderTime > 25f)
        {
            ReplacePostProcessors();
            Debug.Log("1DisablePostProcessingFPS.cs(): Disabled Post-Processing!");
        }
    }

    private void OnDestroy()
    {
        // logMessageReceived is a static event, so without this a destroyed component would still
        // receive log callbacks.
        Application.logMessageReceived -= OnLogFired;
    }

    private void DisableAllPostProcessors()
    {
        var postProcessBehaviours = GetComponentsInChildren<PostProcessingBehaviour>(true);
        foreach (var pb in postProcessBehaviours)
        {
            pb.enabled = false;
        }
    }

    private void ReplacePostProcessors()
    {
        TALROVANStereoRender stereoRender = GetComponentInChildren<TALROVANStereoRender>();
        // When there is no stereo render in the children, nothing is replaced.
        if (stereoRender != null) stereoRender.ReplacePostProcess();
    }

    /// <summary>
    /// Runs for every log message; each matching error calls ReplacePostProcess again.
    /// </summary>
    private void OnLogFired(string condition, string stackTrace, LogType type)
    {
        if(IsError(type) && TestCondition(condition))
        {
            ReplacePostProcessors();
        }
    }

    private bool IsError(LogType type)
    {
        return type == LogType.Error || type == LogType.Exception || type == LogType.Assert;
    }

    private bool TestCondition(string condition)
    {
        return condition.Contains("is not supported on this platform") || condition.Contains("format unsupported");
    }
}
