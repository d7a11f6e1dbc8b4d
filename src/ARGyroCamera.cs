/*
 * Places the camera on each tracking update by combining device gyro pitch and roll with the yaw
 * of a Vuforia-driven mover transform, then smoothing the result. Awake subscribes
 * UpdateIfRequired to the mover's VuforiaBehaviour UpdateEvent. That handler has OverridePlacement
 * compute overridePos and overrideRot, and LateUpdate copies them onto this transform every frame.
 * The yaw is then shifted by a stored reset offset and by the swipe offset from an ARRotateBySwipe
 * on the same object, if there is one.
 */
using UnityEngine;
using Vuforia;

public class ARGyroCamera : MonoBehaviour
{
    [SerializeField] private Transform moverTransform;
    private Transform myTransform;

    private Vector3 overridePos;
    private Quaternion overrideRot;
    
    /// <summary>
    /// Lerp rate per second; at 60 fps the blend factor is 15/60 = 0.25 per update.
    /// </summary>
    private float finalGyroEaseSpeed = 15f;
    private Quaternion easedGyro;
    private float lastUpdateTimestamp;
    
    private bool supportsGyroscope;

    private float resetYawOffset;

    private ARRotateBySwipe arSwipeCamera;

    void Awake()
    {
        supportsGyroscope = SystemInfo.supportsGyroscope;

        if (!SystemInfo.supportsAccelerometer && !supportsGyroscope)
        {
            Destroy (this);
            return;
        }

        // In the editor the component removes itself, leaving the camera to whatever else drives
        // it.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            Destroy(this);
            return;
        }

        if (moverTransform == null)
        {
            Debug.LogError("ARGyroCamera ERROR: moverTransform null");
            enabled = false;
            return;
        }

        arSwipeCamera = GetComponent<ARRotateBySwipe>();

        myTransform = transform;
        
        // Pairs with the unsubscribe in OnDestroy; the handler runs on Vuforia's update event, not
        // Unity's Update.
        moverTransform.GetComponent<VuforiaBehaviour>().UpdateEvent += UpdateIfRequired;

        GyroscopeHelper.Initialize(10);
    }

    public void ResetYaw()
    {
        // The yaw of the eased rotation, as OverridePlacement subtracts it, so the current heading
        // becomes zero.
        resetYawOffset = easedGyro.eulerAngles.y;

        if (arSwipeCamera != null)
        {
            arSwipeCamera.ResetYaw();
        }
    }

    void OnDestroy()
    {
        // Only a camera that got past Awake's checks subscribed.
        if (myTransform != null && moverTransform != null)
        {
            moverTransform.GetComponent<VuforiaBehaviour>().UpdateEvent -= UpdateIfRequired;
        }
    }

    void UpdateIfRequired()
    {
        if (moverTransform == null)
        {
            return;
        }

        // Recomputes only when the mover's pose differs from the last stored override.
        if (moverTransform.position != overridePos || moverTransform.rotation != overrideRot)
        {
            OverridePlacement(Time.deltaTime);
        }
    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so the override set during tracking is what the
        // frame renders.
        myTransform.position = overridePos;
        myTransform.rotation = overrideRot;
    }

    private void OverridePlacement(float deltaTime)
    {
        Quaternion shockReducedRotation = GyroscopeHelper.GetShockReducedGyroRotation(Time.deltaTime, false);
        
        Quaternion inverseMoverRot = Quaternion.Inverse(moverTransform.rotation);

        // Keeps the gyro's pitch and roll but takes yaw from the mover, read off its inverse and
        // negated.
        Quaternion modifiedRotation = Quaternion.Euler(shockReducedRotation.eulerAngles.x, -inverseMoverRot.eulerAngles.y, shockReducedRotation.eulerAngles.z);
        
        // After a gap of more than half a second the eased value would lag far behind, so it snaps
        // instead of blending.
        if (Time.realtimeSinceStartup - lastUpdateTimestamp > 0.5f)
        {
            easedGyro = modifiedRotation;
        }
        else
        {
            easedGyro = Quaternion.Lerp(easedGyro, modifiedRotation, Mathf.Clamp01(deltaTime * finalGyroEaseSpeed));
        }

        lastUpdateTimestamp = Time.realtimeSinceStartup;

        modifiedRotation = easedGyro;
        
        if (resetYawOffset != 0)
        {
            Vector3 eulerRotation = modifiedRotation.eulerAngles;
            
            modifiedRotation = Quaternion.Euler(eulerRotation.x, eulerRotation.y - resetYawOffset, eulerRotation.z);
        }

        if (arSwipeCamera != null)
        {
            Vector3 eulerRotation = modifiedRotation.eulerAngles;
            
            eulerRotation.y -= arSwipeCamera.GetRotationOffset();
            
            modifiedRotation = Quaternion.Euler(eulerRotation);
        }

        overrideRot = modifiedRotation;
        // Expresses the mover's position in its own rotated frame, then turns it by the new
        // rotation so position and rotation stay consistent.
        overridePos = modifiedRotation * (inverseMoverRot * moverTransform.position);
    }
}
