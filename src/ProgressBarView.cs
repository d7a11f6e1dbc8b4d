/*
 * Each frame sets the bar's x scale to the benchmark progress; 0.5 gives half scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarView : MonoBehaviour
{
    [SerializeField] Image bar;

    void Update()
    {
        bar.transform.localScale = new Vector3(DevicePerformanceIndicator.BenchmarkProgress, 1, 1);
    }
}
