/*
 * Turns single-finger drags into look rotation for the object, with inertia once the finger lifts.
 * The rotation lives in worldSpaceRotation: each frame Update runs the drag step, then the inertia
 * step, then writes the result to transform.rotation. A small touch state machine turns raw touch
 * counts into down, hold and up events. While a navigation-node click is in progress, set and
 * cleared through world events, drag and inertia are paused. The transform is still written each
 * frame, so a yaw animation started by TweenYaw keeps showing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/*

 MOBILE VERSION
 

 此版本是行動裝置版本。
 

 VR app for user try touring room by touch and drag left to right.

 */
public class TALROVANMouse360Cam : MonoBehaviour, IWorldEventListener
{
    /// <summary>
    /// Touch phases advance idle, down, hold, up and back to idle. The CheckTap methods move
    /// between them, and UpdateDragState returns up to idle at the end of the frame.
    /// </summary>
    enum TouchState
    {
        idle,
        down,
        hold,
        up
    }

    #region public
    [SerializeField] private float damp = 10f;
    /// <summary>
    /// Degrees of rotation per pixel of finger movement: x for yaw, y for pitch.
    /// </summary>
    [SerializeField] private Vector2 speed = new Vector2(0.3f, 0.3f);
    /// <summary>
    /// Pitch limits in degrees: how far the view may tilt toward positive pitch (ground) and toward
    /// negative pitch (sky).
    /// </summary>
    [SerializeField] private float groundMaxAngleX = 55f;
    [SerializeField] private float skyMaxAngleX = 45f;
    [SerializeField] private Material fadeMaterial;
    #endregion

    #region private
    private Quaternion worldSpaceRotation = Quaternion.identity;

    private Vector2 mouseCurrentPos = Vector2.zero;
    private bool mousIsDraging = false;
    private TouchState mobileTapState = TouchState.idle;

    /// <summary>
    /// velocity is the inertia in degrees per second. camCurrentRot is the rotation applied on the
    /// last drag frame.
    /// </summary>
    private Vector2 velocity = Vector2.zero, camCurrentRot = Vector2.zero;
    private string debugString = "";
    private Vector2 debugScroll = Vector2.zero;

    private Tween yawTween = null;
    /// <summary>
    /// Set while a navigation node is clicked and cleared when it completes. It gates both input
    /// and inertia.
    /// </summary>
    private bool isCamMoving = false;
    #endregion

    // --------------------------------------------------------------------------------
    #region MonoBehaviour interface
    // --------------------------------------------------------------------------------
    private void Awake()
    {
        WorldEventDispatcher.Instance.RegisterListener(this);

        // Single touch keeps touchCount at 0 or 1, which is what the touch state machine counts
        // on.
        Input.multiTouchEnabled = false;
        Input.simulateMouseWithTouches = true;

        Camera cam = GetComponentInChildren<Camera>();
        // The fade component is added to the child camera only when both the camera and the
        // material exist.
        if (cam != null && fadeMaterial != null)
            cam.gameObject.AddComponent<TALROVANScreenFade>().Material = fadeMaterial;
    }

    private void OnDestroy()
    {
        WorldEventDispatcher.Instance.RemoveListener(this);
    }

    /// <summary>
    /// Called when other object send a message to the listener
    /// </summary>
    public void NotifyWorldEvent(WorldEventType eventType, MonoBehaviour sender, object customArg)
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

    private void Update()
    {
        UpdateOutput();
    }
    #endregion

    #region Public interface
    public void ResetOrientation()
    {
        // Takes the current transform rotation as the new base, drops any drag or inertia in
        // flight and stops a running yaw tween. It then applies the result at once rather than
        // waiting for Update.
        worldSpaceRotation = transform.rotation;
        mousIsDraging = false;
        mobileTapState = TouchState.idle;
        velocity = camCurrentRot = mouseCurrentPos = Vector2.zero;

        if (yawTween != null && yawTween.IsPlaying())
        {
            yawTween.Kill();
            yawTween = null;
        }

        UpdateOutput();
    }

    public void TweenYaw(float targetYaw, float travelTime, Ease ease)
    {
        // The target levels pitch to 0 and turns yaw to targetYaw by the shortest way. DeltaAngle
        // keeps the target next to the current angles so the Vector3 tween does not spin the long
        // way. Example: yaw 350 and target 10 give 350 + 20 = 370.
        Vector3 euler = worldSpaceRotation.eulerAngles;
        Vector3 targetEuler = new Vector3(
            euler.x + Mathf.DeltaAngle(euler.x, 0f),
            euler.y + Mathf.DeltaAngle(euler.y, targetYaw),
            0f);

        // Kills any earlier yaw tween so two tweens do not both write worldSpaceRotation.
        if (yawTween != null)
        {
            yawTween.Kill();
        }
        yawTween = DOTween.To(() => { return worldSpaceRotation.eulerAngles; },
                              value => worldSpaceRotation = Quaternion.Euler(value),
                              targetEuler,
                              travelTime)
                          .SetEase(ease);
    }
    #endregion

    // -----------------------------------------------------------------------
    #region Private utility
    // -----------------------------------------------------------------------
    // Update camera rotation based on damp and drag state
    private void UpdateOutput()
    {
        UpdateDragState();
        UpdateCameraDamp();

        transform.rotation = worldSpaceRotation;
    }

    // Update mouse drag state
    private void UpdateDragState()
    {
        // if camera is moving, do not perform any other actions
        if (isCamMoving) return;

        // The checks run in this order, down, then up, then hold, because each check can advance
        // mobileTapState. The && short-circuits still call CheckTapUp and CheckTapHold before
        // testing mousIsDraging.
        if (CheckTapDown())
        {
            mouseCurrentPos = GetMousePosition();

            mousIsDraging = true;
        }
        else if (CheckTapUp() && mousIsDraging)
        {
            // Turns the last frame's rotation into degrees per second for the inertia step.
            // Example: (2, 0) at deltaTime 0.02 gives (100, 0).
            velocity = camCurrentRot / Time.deltaTime;
            camCurrentRot = Vector2.zero;

            mousIsDraging = false;
        }
        else if (CheckTapHold() && mousIsDraging)
        {
            Vector2 nextPos = GetMousePosition();
            Vector2 delta = mouseCurrentPos - nextPos;

            if (delta != Vector2.zero)
            {
                // delta is previous minus current position, so x gets pitch and y gets yaw. The
                // two negatives on x cancel. Example: with speed 0.3, a 10 px move to the right
                // gives delta.x -10 and yaw -3. A 10 px move up gives pitch +3.
                camCurrentRot = new Vector3(-delta.y * speed.y, -delta.x * -speed.x, 0f);

                // Rotate synchronously
                worldSpaceRotation = worldSpaceRotation * Quaternion.Euler(camCurrentRot);
                // Multiplying on the right rotates in local space, which lets roll creep in. The
                // snap clears roll and clamps pitch after every step.
                SnapEulerAngle();

                mouseCurrentPos = nextPos;
            }
        }

        if (mobileTapState == TouchState.up)
            mobileTapState = TouchState.idle;
    }

    // Damp rotating
    private void UpdateCameraDamp()
    {
        // if camera is moving, do not perform any other actions
        if (isCamMoving) return;

        if (!mousIsDraging && velocity != Vector2.zero)
        {
            // Applies this frame's share of the inertia, then clears roll from the compound
            // rotation.
            worldSpaceRotation *= Quaternion.Euler(velocity * Time.deltaTime);
            Vector3 eulerAngle = worldSpaceRotation.eulerAngles;
            worldSpaceRotation = Quaternion.Euler(eulerAngle.x, eulerAngle.y, 0f);

            SnapEulerAngle();

            // Each frame, velocity loses the fraction deltaTime times damp. Example: damp 10 at
            // deltaTime 0.02 removes 20%, so 100 becomes 80. Once that fraction reaches 1, Lerp
            // clamps and stops the motion at once.
            velocity = Vector2.Lerp(velocity, Vector2.zero, Time.deltaTime * damp);

            // Below 1 degree per second the inertia ends outright instead of fading forever.
            if (velocity.sqrMagnitude < 1f)
            {
                velocity = Vector2.zero;
            }
        }
    }

    private void SnapEulerAngle()
    {
        Vector3 eulerAngle = worldSpaceRotation.eulerAngles;

        if (eulerAngle.x < 0f)
        {
            eulerAngle.x = 360f + eulerAngle.x;
        }

        // Vertical rotation must be witthin a range
        if (eulerAngle.x < 180f)
            eulerAngle.x = Mathf.Min(eulerAngle.x, groundMaxAngleX);
        else
            eulerAngle.x = Mathf.Max(eulerAngle.x, 360f - skyMaxAngleX);

        eulerAngle.z = 0f;

        worldSpaceRotation = Quaternion.Euler(eulerAngle);
    }

    // Tap Input state
    private bool CheckTapDown()
    {
        if (UseMouseInput())
            return Input.GetMouseButtonDown(0);
        else if (mobileTapState == TouchState.idle && Input.touchCount >= 1)
        {
            mobileTapState = TouchState.down;
            return true;
        }
        else
            return false;
    }
    private bool CheckTapHold()
    {
        if (UseMouseInput())
            return Input.GetMouseButton(0);
        else if (mobileTapState == TouchState.down && Input.touchCount >= 1)
        {
            mobileTapState = TouchState.hold;
        }

        // Stays true every frame the state is hold, until CheckTapUp sees no touches.
        return (mobileTapState == TouchState.hold);
    }
    private bool CheckTapUp()
    {
        if (UseMouseInput())
            return Input.GetMouseButtonUp(0);
        else if (mobileTapState == TouchState.hold && Input.touchCount == 0)
        {
            mobileTapState = TouchState.up;
            return true;
        }
        else
            return false;
    }

    private Vector2 GetMousePosition()
    {
        if (UseMouseInput())
            return Input.mousePosition;
        else
            return (Input.touchCount > 0) ? Input.touches[0].position : (Vector2)Input.mousePosition;
    }

    private bool UseMouseInput()
    {
        return false;
    }
    #endregion

    // -----------------------------------------------------------------------
    #region World Event Handler
    // -----------------------------------------------------------------------
    private void OnNavigationNodeClickedHandler(MonoBehaviour sender, object customArg)
    {
        isCamMoving = true;
    }

    private void OnNavigationNodeCompletedHandler(MonoBehaviour sender, object customArg)
    {
        isCamMoving = false;
    }
    #endregion
}
