/*
 * Keeps this object in front of the main camera, within clamped bounds, while its assigned
 * navigation node has focus. Otherwise it slides back to the position it had in Awake. Focus comes
 * from world events: completing the target node gives focus, completing any other node removes it,
 * and clicking another node removes it. The object registers as a listener in Awake and removes
 * itself in OnDestroy.
 */
using System;
using UnityEngine;

public class SimpleWatertagetLimit : MonoBehaviour , IWorldEventListener
{
    /// <summary>
    /// How far along the camera's forward direction the object is placed.
    /// </summary>
    [SerializeField] private float cameraDistance = 25;
    [SerializeField] private float xLimitMin = -50;
    [SerializeField] private float xLimitMax = 50;
    [SerializeField] private float yLimitMin = -5;
    [SerializeField] private float yLimitMax = 15;
    [SerializeField] private float zLimitMin = -50;
    [SerializeField] private float zLimitMax = 50;

    [SerializeField] private NavigationNode NavigationNodeTarget;

    /// <summary>
    /// The X and Z clamps apply only when enabled, while Y is always clamped.
    /// </summary>
    [SerializeField] private bool limitXAxis;
    [SerializeField] private bool limitZAxis;

    Vector3 awakePosition;
    Vector3 newPos;

    private bool bHasFocus;

    void Awake()
    {
        WorldEventDispatcher.Instance.RegisterListener(this);
        // Rest position used whenever the target node lacks focus.
        awakePosition = transform.position;
    }

    private void OnDestroy()
    {
        WorldEventDispatcher.Instance.RemoveListener(this);
    }

    public void NotifyWorldEvent(WorldEventType eventType, MonoBehaviour sender, System.Object customArg)
    {
        switch (eventType)
        {
            case WorldEventType.NavigationNode_Clicked:
                OnNavigationNodeClickedHandler(sender, customArg);
                break;
            case WorldEventType.NavigationNode_Completed:
                OnNavigationNodeCompletedHandler(sender, customArg);
                break;
            default:
                break;
        }
    }

    void OnNavigationNodeClickedHandler(MonoBehaviour sender, System.Object customArg)
    {
        // Clicking the target node itself leaves focus as it was; only completing the node grants
        // it.
        if (NavigationNodeTarget.gameObject != sender.gameObject)
        {
            bHasFocus = false;
        }        
    }

    void OnNavigationNodeCompletedHandler(MonoBehaviour sender, System.Object customArg)
    {
        bHasFocus = NavigationNodeTarget.gameObject == sender.gameObject;
    }

    // Update is called once per frame
    void Update()
    {
        if (Camera.main == null) { return; }

        if(!bHasFocus)
        {
            newPos = awakePosition;

            // With a factor of 15 × deltaTime, about 0.25 per frame at 60 fps, the return is
            // faster than the factor of 5 used while following the camera.
            transform.position = Vector3.Slerp(transform.position, newPos, (15) * Time.deltaTime);
            return;
        }

        // Example: a camera at (0,2,0) facing (0,0,1) with distance 25 gives (0,2,25), which lies
        // inside the default Z limit of ±50.
        newPos = Camera.main.transform.position + (Camera.main.transform.forward * cameraDistance);
        if (newPos.y < yLimitMin) newPos.y = yLimitMin;
        if (newPos.y > yLimitMax) newPos.y = yLimitMax;
        if (limitZAxis)
        {
            if (newPos.z < zLimitMin) newPos.z = zLimitMin;
            if (newPos.z > zLimitMax) newPos.z = zLimitMax;
        }
        if (limitXAxis)
        {
            if (newPos.x < xLimitMin) newPos.x = xLimitMin;
            if (newPos.x > xLimitMax) newPos.x = xLimitMax;
        }
        transform.position = Vector3.Slerp(transform.position, newPos, (5) * Time.deltaTime);

        if (!Camera.main) return;
        Vector3 lookPos = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
        // The object looks at a point 1000 units along the camera's view, so it faces the way the
        // camera looks rather than toward the camera.
        Vector3 lookTarget = lookPos + Camera.main.transform.forward * 1000;
        transform.LookAt(lookTarget);
    }
}
