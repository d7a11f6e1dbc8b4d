/*
 * Steers a creature toward a target with eased turning, moves it, and can bank it, once a
 * scene-load notification has initialized it. Update turns toward the target through a
 * SmoothQuaternion, either pivoting near the movement reference in flat mode or re-orienting
 * freely in 3D mode. It then sets the animator speed and translates the body. The turn rate it
 * finds is published as SteerAngle and drives the two springs that LateUpdate advances.
 */
using UnityEngine;
using System;
using CYTELIX.SceneTransitions;

public class FreerangeFollower : MonoBehaviour, CYTELIX.SceneTransitions.ITransitionEventListener
{
  [Tooltip("A gameobject positioned ahead of the camera, or another dino")]
  public Transform target;
  [SerializeField] private float AnimatorSpeedMultiple = 0.55f;
  [SerializeField] private bool creatureMovesin3Dspace = false;

  public float SteerAngle { get; private set; }
  public Quaternion TransformRotation { get; private set; }
  [SerializeField] private bool invertAxis;
  [SerializeField] private bool banking = false;
  [SerializeField] private float maxBank = 45f;
  [SerializeField] private float upVectorLevelingSpeed = 1f;
  [Tooltip("Rotation acceleration-speed, expressed in degrees per second")]
  [SerializeField, Range(0f, 1280f)] private float steerAcceleration = 25f;
  [Tooltip("Rotation maximum-speed, expressed in degrees per second")]
  [SerializeField, Range(0f, 1280f)] private float steerMaxSpeed = 50f;
  [Tooltip("Speed (duration = 1/speed) it takes to roughly get to a full stop")]
  [SerializeField, Range(0f, 5f)] private float steerDeaccelerationSpeed = 1f;
  [Tooltip("Its constant forward velocity")]
  [SerializeField, Range(0f, 50f)] private float movementSpeedForward = 2f;
  [Tooltip("Its forward velocity when turning around")]
  [SerializeField, Range(0f, 50f)] private float movementSpeedMaxCorner = 1.5f;
  [SerializeField] private GameObject movementReference;
  [Tooltip("ONLY 2D! This value controlls the rotation-pivot offset. Best value is roughly half the boundingbox width.")]
  [SerializeField] private float centerOfMassSway2D = 1f;
  [SerializeField] private float spineAndWeightEaseSpeed = 1f;

  /// <summary>
  /// Stiffness of the two springs in DoSmoothLookAtDirection; friction values below one bleed off
  /// spring velocity each frame.
  /// </summary>
  public float springTwistSpeed1 = 0.001f;
  public float springTwistSpeed2 = 0.001f;
  public float springFriction1 = 0.95f;
  public float springFriction2 = 0.9f;

  public float sweepAngleMultiplier = 10f;
  public float BendLimit = 5f;

  private Animator animator;
  private float springLookatSpeed1;
  private float springLookatSpeed2;
  private float springDiff1;
  private float springDiff2;
  private float springResult1;
  private float springResult2;

  private float previousBankLerp;
  private Transform Transform;
  private SmoothQuaternion smoothRotation;
  /// <summary>
  /// Turn rate as a fraction of steerMaxSpeed, where 1 means turning at full speed.
  /// </summary>
  private float steerAnglePercentage;
  private float centerOfMassSwayEased;
  private float actualSpeed;
  private Transform moveRefTrans;
  private bool isArScene, isInitialized;

  public void NotifySceneChangeEvent (SceneChangeEventType type, BaseTransitionPayload transitionPayload)
  {
    // Update and LateUpdate do nothing until this event has run Initialize.
    if (type == SceneChangeEventType.AfterSceneLoad)
    {
      isArScene = transitionPayload != null && transitionPayload.TargetSceneType == SceneType.ARScanner;
      Initialize ();
    }
  }

  private void Initialize()
  {
    animator = GetComponent<Animator>();
    // movementReference is dereferenced here, so it must be assigned before the scene loads.
    moveRefTrans = movementReference.transform;
    smoothRotation = new SmoothQuaternion(transform.rotation, steerAcceleration, steerMaxSpeed, steerDeaccelerationSpeed);

    Transform = transform;
    TransformRotation = Transform.rotation;
    isInitialized = true;
  }

  private void Update()
  {
    if (!isInitialized)
      return;

    CalculateNewDirection();
  }
  private void LateUpdate()
  {
    if (!isInitialized)
      return;

    DoSmoothLookAtDirection();
  }

  private void CalculateNewDirection()
  {
    var deltaTime = Time.deltaTime;
    // Guards the division that computes steerAngle below when a frame has zero duration.
    if (deltaTime == 0)
      deltaTime = 0.33f;

    var targetPosition = GetTargetPosition();
    // Copied every frame so inspector edits to the steering values take effect while running.
    smoothRotation.accelerationSpeed = steerAcceleration;
    smoothRotation.maxSpeed = steerMaxSpeed;
    smoothRotation.deaccelerateSpeed = steerDeaccelerationSpeed;

    var dirToTarget = targetPosition - Transform.position;

    // The cross product is perpendicular to both the target direction and forward; flipping it
    // onto the same side as up keeps the LookRotation up hint on the creature's upper side.
    var transformRight = Vector3.Cross(dirToTarget, Transform.forward);
    if (Vector3.Dot(transformRight, Transform.up) < 0)
      transformRight = -transformRight;

    // Flat mode ignores any height difference and always uses world up.
    if (!creatureMovesin3Dspace)
    {
      dirToTarget.y = 0;
      transformRight = Vector3.up;
    }
    else
      transformRight.Normalize();

    var smoothedQuaternionResult = smoothRotation.MoveToTarget(Quaternion.LookRotation(dirToTarget, transformRight), deltaTime);
    var movementRefPosition = moveRefTrans.position;
    // The pivot is the movement reference's horizontal position at the creature's own height.
    var offsetedCenter = new Vector3(movementRefPosition.x, Transform.position.y, movementRefPosition.z);

    var angleBetweenNowAndNext = Vector3.Angle(Transform.forward, smoothedQuaternionResult * Vector3.forward);

    // Degrees per second: a 1 degree step in a 0.02 s frame gives 50, which with steerMaxSpeed 50
    // yields a percentage of 1.
    var steerAngle = angleBetweenNowAndNext / deltaTime;
    steerAnglePercentage = Mathf.Clamp(steerAngle / steerMaxSpeed, 0, steerMaxSpeed);

    if (creatureMovesin3Dspace)
    {
      // The up hint blends toward world up by upVectorLevelingSpeed, clamped to 0..1. Writing the
      // result back makes the next smoothing step start from this leveled rotation.
      Transform.rotation = Quaternion.LookRotation(smoothedQuaternionResult * Vector3.forward, Vector3.Lerp(smoothedQuaternionResult * Vector3.up, Vector3.up, 1f * upVectorLevelingSpeed));
      smoothRotation.SetCurrentValue(Transform.rotation);
    }
    else
    {
      //A swaying hip/center of mass offset when the dino is turning
      var calculatedSway = Mathf.Clamp01(steerAnglePercentage) * centerOfMassSway2D;

      //If right of target -> sway left instead
      if (Vector3.Dot(smoothedQuaternionResult * Vector3.forward, Transform.right) < 0)
      {
        // The next heading points left of the current right, so the turn is applied as a negative
        // angle and the sway stays positive; a rightward turn negates the sway instead.
        angleBetweenNowAndNext = -angleBetweenNowAndNext;
        steerAngle = -steerAngle;
      }
      else
        calculatedSway = -calculatedSway;

      // Eases the sway so the pivot shifts gradually rather than jumping.
      centerOfMassSwayEased = Mathf.Lerp(centerOfMassSwayEased, calculatedSway, deltaTime * spineAndWeightEaseSpeed);

      offsetedCenter += smoothedQuaternionResult * (Vector3.right * centerOfMassSwayEased);
      Transform.RotateAround(offsetedCenter, smoothedQuaternionResult * Vector3.up, angleBetweenNowAndNext);
    }

    if (banking)
    {
      // The roll target is steerAnglePercentage times maxBank, negative for positive turn angles:
      // 0.5 and 45 give 22.5 degrees.
      var newBankLerp = Mathf.Lerp(previousBankLerp, (steerAnglePercentage * maxBank) * (angleBetweenNowAndNext > 0 ? -1 : 1), Time.deltaTime * 5f);

      previousBankLerp = newBankLerp;
      transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, newBankLerp);
    }

    SteerAngle = steerAngle;
    TransformRotation = smoothedQuaternionResult;

    // Mathf.Lerp clamps its factor, so at 1 or more the speed is movementSpeedMaxCorner; at 0.5
    // with defaults the speed is 1.75 and the animator speed 0.9625.
    actualSpeed = Mathf.Lerp(movementSpeedForward, movementSpeedMaxCorner, steerAnglePercentage);
    animator.speed = AnimatorSpeedMultiple * actualSpeed;

    // Flat mode moves along the smoothed heading at the cornering speed; 3D mode moves along the
    // reference's forward or right axis at the constant forward speed.
    if (!creatureMovesin3Dspace)
      Transform.Translate(TransformRotation * Vector3.forward * actualSpeed * deltaTime, Space.World);
    else
      if (invertAxis)
        transform.Translate(moveRefTrans.transform.forward * movementSpeedForward * Time.deltaTime, Space.World);
      else
        transform.Translate(moveRefTrans.transform.right * movementSpeedForward * Time.deltaTime, Space.World);
  }
  private void DoSmoothLookAtDirection()
  {
    // Two damped springs chase a sweep angle: SteerAngle 50 with multiplier 10 at 0.02 s gives 5.
    // Each step adds stiffness times the gap to the velocity, damps the velocity by friction, then
    // moves the result, clamped to plus or minus BendLimit.
    var sweepAngle = (SteerAngle * (sweepAngleMultiplier / 2)) * Time.deltaTime;

    springDiff1 = springTwistSpeed1 * (sweepAngle - springResult1);
    springLookatSpeed1 += springDiff1;
    springLookatSpeed1 *= springFriction1;
    springResult1 += springLookatSpeed1;

    springDiff2 = springTwistSpeed2 * (sweepAngle - springResult2);
    springLookatSpeed2 += springDiff2;
    springLookatSpeed2 *= springFriction2;
    springResult2 += springLookatSpeed2;

    springResult1 = Mathf.Clamp(springResult1, -1f * BendLimit, BendLimit);
    springResult2 = Mathf.Clamp(springResult2, -1f * BendLimit, BendLimit);
  }
  private Vector3 GetTargetPosition()
  {
    // With no target, the creature steers toward the world origin.
    if (target == null)
      return Vector3.zero;

      return target.transform.position;
  }
}
