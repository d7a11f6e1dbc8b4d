using UnityEngine;

/// <summary>
/// Reads the gyroscope attitude in Unity's axes and damps shocks by averaging it over the last
/// few samples, each weighted by the frame time it stood for.
/// </summary>
public static class GyroscopeHelper
{
    private static Quaternion[] samples;
    private static float[] sampleDurations;
    private static int sampleCount;
    private static int nextSample;

    /// <summary>
    /// Turns the gyroscope on and starts a fresh history of the given number of samples.
    /// </summary>
    public static void Initialize(int numberOfSamples)
    {
        Input.gyro.enabled = true;

        samples = new Quaternion[Mathf.Max(1, numberOfSamples)];
        sampleDurations = new float[samples.Length];
        sampleCount = 0;
        nextSample = 0;
    }

    /// <summary>
    /// Stores the current attitude as a sample and returns the average of the stored samples, or,
    /// when skipShockReduction is set, the current attitude itself.
    /// </summary>
    public static Quaternion GetShockReducedGyroRotation(float deltaTime, bool skipShockReduction)
    {
        // Without Initialize there is one sample, so nothing is smoothed.
        if (samples == null)
        {
            Initialize(1);
        }

        Quaternion rotation = GetGyroRotation();

        samples[nextSample] = rotation;
        sampleDurations[nextSample] = deltaTime;
        nextSample = (nextSample + 1) % samples.Length;
        sampleCount = Mathf.Min(sampleCount + 1, samples.Length);

        if (skipShockReduction)
        {
            return rotation;
        }

        // Running weighted average from the oldest sample to the newest: each sample is blended in
        // by its share of the time summed so far. Zero durations still count a little, so a paused
        // frame cannot leave the average undefined.
        Quaternion average = Quaternion.identity;
        float totalDuration = 0f;

        for (int i = 0; i < sampleCount; i++)
        {
            int index = (nextSample - sampleCount + i + samples.Length) % samples.Length;
            float duration = Mathf.Max(sampleDurations[index], 0.0001f);

            totalDuration += duration;
            average = Quaternion.Slerp(average, samples[index], duration / totalDuration);
        }

        return average;
    }

    /// <summary>
    /// The device attitude is right-handed with z pointing out of the screen; flipping z and w makes
    /// it left-handed, and the 90 degree pitch makes a device held upright look along Unity's
    /// forward.
    /// </summary>
    private static Quaternion GetGyroRotation()
    {
        Quaternion attitude = Input.gyro.attitude;

        return Quaternion.Euler(90f, 0f, 0f) * new Quaternion(attitude.x, attitude.y, -attitude.z, -attitude.w);
    }
}
