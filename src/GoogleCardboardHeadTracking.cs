using DG.Tweening;
using UnityEngine;

/// <summary>
/// Turns this transform with the gyroscope each frame, like a head in a Cardboard viewer. A yaw
/// offset lets the current heading be made straight ahead, or be turned to a given heading.
/// </summary>
public class GoogleCardboardHeadTracking : MonoBehaviour
{
    [SerializeField]
    private int smoothingSamples = 10;

    /// <summary>
    /// Added to the gyroscope's heading, in degrees around the world's up axis.
    /// </summary>
    private float yawOffset;
    private Quaternion gyroRotation = Quaternion.identity;
    private Tween yawTween;

    private void Awake()
    {
        GyroscopeHelper.Initialize(smoothingSamples);
    }

    private void OnDestroy()
    {
        KillYawTween();
    }

    private void Update()
    {
        gyroRotation = GyroscopeHelper.GetShockReducedGyroRotation(Time.deltaTime, false);

        ApplyRotation();
    }

    /// <summary>
    /// Makes the current heading straight ahead: along the parent's forward, or the world's when
    /// there is no parent. Pitch and roll still follow the device.
    /// </summary>
    public void ResetOrientation()
    {
        KillYawTween();

        // Read afresh, since this may run before the first Update.
        gyroRotation = GyroscopeHelper.GetShockReducedGyroRotation(Time.deltaTime, false);

        float forwardYaw = transform.parent != null ? transform.parent.eulerAngles.y : 0f;
        yawOffset = forwardYaw - gyroRotation.eulerAngles.y;

        ApplyRotation();
    }

    /// <summary>
    /// Turns the view to the given world heading over travelTime, the shortest way round.
    /// </summary>
    public void TweenYaw(float yaw, float travelTime, Ease ease)
    {
        KillYawTween();

        float targetOffset = yawOffset + Mathf.DeltaAngle(transform.eulerAngles.y, yaw);

        yawTween = DOTween.To(() => { return yawOffset; }, value => yawOffset = value, targetOffset, travelTime)
                         .SetEase(ease);
    }

    /// <summary>
    /// The rotation is written in world space, so the parent's turning does not carry the view.
    /// </summary>
    private void ApplyRotation()
    {
        transform.rotation = Quaternion.Euler(0f, yawOffset, 0f) * gyroRotation;
    }

    private void KillYawTween()
    {
        if (yawTween != null)
        {
            yawTween.Kill();
            yawTween = null;
        }
    }
}
