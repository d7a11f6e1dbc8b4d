/*
 * Turns horizontal swipes into a yaw offset in degrees, with inertia after release.
 * GetRotationOffset is the only public read. Each call polls input through UpdateDragState and
 * then applies decay in UpdateCameraDamp. The offset therefore advances once per call using
 * Time.deltaTime, and should be read once per frame. Touch input moves through a small idle, down,
 * hold, up state machine held in mobileTapState, and ResetYaw zeroes both the offset and that
 * state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ARRotateBySwipe : MonoBehaviour
{
    [SerializeField] private float damp = 5.0f;
    [SerializeField] private float speed = 0.1f;

    /// <summary>
    /// True from a press until a release that did not start over UI; inertia runs only while it is
    /// false.
    /// </summary>
    private bool mousIsDraging;

    private enum TouchState {
        idle = 0,
        down,
        hold,
        up,
    }
    private TouchState mobileTapState;

    private float mouseCurrentPos;
    private float velocity;
    private float velocityDelta;

    /// <summary>
    /// A press that begins over UI skips the hold and release branches, so it turns nothing.
    /// </summary>
    private bool downWasOverUI;

    private float outputRotation;
    private float previousOutputRotation;
    
    public void ResetYaw()
    {
        outputRotation = 0;
        mobileTapState = TouchState.idle;
        velocity = 0;
        mouseCurrentPos = 0;
        velocityDelta = 0;
    }
    
    public float GetRotationOffset()
    {
        UpdateDragState();
        UpdateCameraDamp();

        return outputRotation;
    }

    private void UpdateDragState()
    {
        if (CheckTapDown())
        {
            downWasOverUI = EventSystem.current.IsPointerOverGameObject();
            mouseCurrentPos = GetMousePosition();
            mousIsDraging = true;
        }
        else if (CheckTapUp() && !downWasOverUI)
        {        
            // Flick speed is the last per-frame step over frame time: a step of -2 at 1/60 s gives
            // -120 per second.
            velocity = velocityDelta /Time.deltaTime; 
            velocityDelta = 0;
            mousIsDraging = false;
        }
        else if (CheckTapHold() && !downWasOverUI)
        {
            float outPos = GetMousePosition();
            // Dragging right lowers the offset: a 20 px drag with speed 0.1 gives -2.
            float delta = (mouseCurrentPos - outPos) * speed;

            if (delta != 0)
            {
                velocityDelta = delta;
                outputRotation += delta;
                mouseCurrentPos = outPos;
            }
            else if (UseMouseInput() || Input.touches[0].phase == TouchPhase.Stationary)
            {
                // A finger held still leaves nothing to fling; the frame it lifts keeps the last step.
                velocityDelta = 0;
            }
        }

        // Returning to idle here lets a new touch start on the next call.
        if (mobileTapState == TouchState.up)
        {
            mobileTapState = TouchState.idle;
        }


    }

    private bool CheckTapDown()
    {      
        if (UseMouseInput())
        { 
            return Input.GetMouseButtonDown(0);
        }
        else
        {
            // Touch states go idle, then down, hold, up, and back to idle; a finger lifted right
            // after down goes straight to up. Only one touch starts a drag.
            if (mobileTapState == TouchState.idle && Input.touchCount >= 1)
            {
                mobileTapState = TouchState.down;
                return true;
            }
        }       

        return false;
    }

    private bool CheckTapHold()
    {
        if (UseMouseInput())
        {
            return Input.GetMouseButton(0);
        }

        if (mobileTapState == TouchState.down && Input.touchCount >= 1)
        {
            mobileTapState = TouchState.hold;
        }

        return mobileTapState == TouchState.hold;
    }

    private bool CheckTapUp()
    {
        if (UseMouseInput())
        {
            return Input.GetMouseButtonUp(0);
        }

        if ((mobileTapState == TouchState.down || mobileTapState == TouchState.hold) && Input.touchCount == 0)
        {
            mobileTapState = TouchState.up;
            return true;
        }

        return false;
    }
    
    private float GetMousePosition()
    {
        if (UseMouseInput())
        {
            return Input.mousePosition.x;
        }
        
        return Input.touchCount > 0 
            ? Input.touches[0].position.x 
            : Input.mousePosition.x;

    }
    
    /// <summary>
    /// Returns false, so every input branch reads touches.
    /// </summary>
    private bool UseMouseInput()
    {        
        return false;
    }

    private void UpdateCameraDamp()
    {
        if (!mousIsDraging)
        {
            if (velocity != 0)
            {
                outputRotation += velocity * Time.deltaTime;
                // Each call, velocity loses deltaTime × damp of itself, about 8% at 60 fps with
                // damp 5, and it stops once below 0.1.
                velocity = Mathf.Lerp(velocity, 0, Time.deltaTime * damp);
                if (Mathf.Abs(velocity)<.1f)
                {
                    velocity = 0;
                }
            }
        }

    }
}
