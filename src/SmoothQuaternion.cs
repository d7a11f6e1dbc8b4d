using UnityEngine;

/// <summary>
/// Smooths a rotation by easing its forward and up directions with two SmoothVector3 instances,
/// then rebuilding the rotation from them with LookRotation each frame.
/// </summary>
public class SmoothQuaternion : SmoothValue.Internal.SmoothValueBase<Quaternion, Vector3>
{
    //internal variables
    private SmoothVector3 sForward;
    private SmoothVector3 sUp;

    public bool RemapVelocity180 = true;

    //constructor
    public SmoothQuaternion()
    {
        SetIdentity(Quaternion.identity);
    }

    public SmoothQuaternion(Quaternion startValue)
        : base(startValue)
    {
        SetIdentity(startValue);
    }

    public SmoothQuaternion(Quaternion startValue, float accelerationSpeed, float maxSpeed, float deaccelerateSpeed)
        : base(startValue, accelerationSpeed, maxSpeed, deaccelerateSpeed)
    {
        SetIdentity(startValue);
    }

    //internal methods
    private void SetIdentity(Quaternion startValue)
    {
        currentValue = startValue;
        sForward = new SmoothVector3(startValue * Vector3.forward);
        sUp = new SmoothVector3(startValue * Vector3.up);
    }

    //override methods
    public override void Reset(Quaternion startValue)
    {
        base.Reset(startValue);
        SetIdentity(startValue);
    }

    //public methods
    public override Vector3 GetCurrentVelocity()
    {
        return base.GetCurrentVelocity();
    }

    public override Quaternion MoveToTarget(Quaternion targetValue, float deltaTime)
    {
        //SET THE FORWARD AND UP SMOOTH VECTORS WITH THE INPUT
        sForward.accelerationSpeed = accelerationSpeed / 180f;
        sForward.maxSpeed = maxSpeed  / 180f;
        sForward.deaccelerateSpeed = deaccelerateSpeed;

        sUp.accelerationSpeed = accelerationSpeed / 180f;
        sUp.maxSpeed = maxSpeed / 180f;
        sUp.deaccelerateSpeed = deaccelerateSpeed;

        // Each step is capped at maxDelta, which uses the unscaled maxSpeed; e.g. maxSpeed 2 at
        // deltaTime 0.02 allows at most 0.04 per frame.
        float maxDelta = maxSpeed * deltaTime;

        // calculate the current and target forward and up directions
        Vector3 tForward = targetValue * Vector3.forward; // aim target forward
        Vector3 tUp = targetValue * Vector3.up; // aim target up

        Vector3 cForward = sForward.GetCurrentValue();  // current aim forward
        Vector3 cUp = sUp.GetCurrentValue(); // current aim up

        //is aim already correct
        if (cForward == tForward && cUp == tUp)
        {
            // Nothing is stepped here, and currentVelocity keeps its previous value.
            return Quaternion.LookRotation(cForward, cUp);
        }

        // rotation axes perpendicular to the current forward and up directions,
        //  pointing towards the target forward and up directions
        Vector3 cRotAxis1 = Vector3.Cross(cForward, Vector3.Cross(cForward, tForward)).normalized;
        // If the current and target directions are parallel or exactly opposite, the inner cross
        // product is zero and normalized gives Vector3.zero, so the moved target below collapses
        // onto the current direction.
        Vector3 cRotAxis2 = Vector3.Cross(cUp, Vector3.Cross(cUp, tUp)).normalized;

        // The target is replaced by a point on the tangent line through the current direction, at
        // a distance equal to the straight-line gap between the two directions.
        tForward = cForward + cRotAxis1 * (tForward - cForward).magnitude;
        tUp = cUp + cRotAxis2 * (tUp - cUp).magnitude;

        // calculate "smooth" forward and up values with the SmoothVector3
        Vector3 smoothForward = sForward.MoveToTarget(tForward, deltaTime);
        Vector3 smoothUp = sUp.MoveToTarget(tUp, deltaTime);

        // calculate rotation axis based on the new directions
        Vector3 smoothRotAxis1 = Vector3.Cross(cForward, Vector3.Cross(cForward, smoothForward)).normalized;
        Vector3 smoothRotAxis2 = Vector3.Cross(cUp, Vector3.Cross(cUp, smoothUp)).normalized;

        // calculate delta for forward and up
        Vector3 deltaForward = smoothRotAxis1 * Mathf.Min(maxDelta, (smoothForward - cForward).magnitude);
        Vector3 deltaUp = smoothRotAxis2 * Mathf.Min(maxDelta, (smoothUp - cUp).magnitude);

        // calculate the new forward and up directions from the current one by adding the deltas
        Vector3 newForward = (cForward + deltaForward).normalized;
        Vector3 newUp = (cUp + deltaUp).normalized;

        // apply new forward and up directions and velocities for them to the smooth internal forward and up smoothvectors
        sForward.SetCurrentValue(newForward); 
        sForward.SetCurrentVelocity(-deltaForward / deltaTime);

        sUp.SetCurrentValue(newUp);
        sUp.SetCurrentVelocity(-deltaUp / deltaTime);

        // create and return the new rotation quaternion from the new forward and up directions
        Quaternion rotation = Quaternion.LookRotation(newForward, newUp);
        currentVelocity = (rotation * Quaternion.Inverse(Quaternion.LookRotation(cForward, cUp))).eulerAngles / deltaTime;

        if (RemapVelocity180)
        {
            currentVelocity.x = RemapAngle(currentVelocity.x);
            currentVelocity.y = RemapAngle(currentVelocity.y);
            currentVelocity.z = RemapAngle(currentVelocity.z);
        }

        return rotation;
    }

    /// <summary>
    /// Shifts by at most one turn into -180..180, e.g. 270 becomes -90; values beyond ±540 stay
    /// outside that range.
    /// </summary>
    float RemapAngle(float angle360)
    {
        if (angle360 > 180)
            angle360 -= 360;
        if (angle360 < -180)
            angle360 += 360;

        return angle360;
    }
}
