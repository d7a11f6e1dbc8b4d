using UnityEngine;

/// <summary>
/// Moves a vector toward a target: the velocity turns and grows toward the target by at most
/// accelerationSpeed per second, never exceeds maxSpeed, and near the target it brakes so that
/// from full speed it comes to a stop on the target in about 1/deaccelerateSpeed seconds.
/// </summary>
public class SmoothVector3 : SmoothValue.Internal.SmoothValueBase<Vector3, Vector3>
{
    //constructor
    public SmoothVector3(Vector3 startValue)
        : base(startValue)
    {
    }

    //override methods
    public override Vector3 MoveToTarget(Vector3 targetValue, float deltaTime)
    {
        Vector3 toTarget = targetValue - currentValue;
        float distance = toTarget.magnitude;

        // The speed allowed at this distance: braking at maxSpeed * deaccelerateSpeed per second
        // from here just stops on the target. Without a deaccelerateSpeed there is no braking.
        float allowedSpeed = maxSpeed;
        if (deaccelerateSpeed > 0f)
        {
            allowedSpeed = Mathf.Min(maxSpeed, Mathf.Sqrt(2f * maxSpeed * deaccelerateSpeed * distance));
        }

        Vector3 desiredVelocity = distance > 0f ? toTarget / distance * allowedSpeed : Vector3.zero;

        // Steering and speeding up are limited by the acceleration.
        Vector3 change = desiredVelocity - currentVelocity;
        float maxChange = accelerationSpeed * deltaTime;
        if (change.magnitude > maxChange)
        {
            change = change.normalized * maxChange;
        }
        currentVelocity += change;

        // Braking is not: the speed is cut to the allowed speed at once.
        if (currentVelocity.magnitude > allowedSpeed)
        {
            currentVelocity = currentVelocity.normalized * allowedSpeed;
        }

        Vector3 step = currentVelocity * deltaTime;

        // A step that would reach or pass the target ends on it, at rest.
        if (Vector3.Dot(step, toTarget) >= distance * distance)
        {
            currentValue = targetValue;
            currentVelocity = Vector3.zero;
        }
        else
        {
            currentValue += step;
        }

        return currentValue;
    }
}
