/*
 * Eases each listed bone toward its target's world rotation after animation runs, keeping the
 * animated pose layered on top. Awake records each bone's starting local rotation as its rest
 * pose. Every LateUpdate slerps a stored rotation toward the target, writes it to the bone, then
 * reapplies how far the animation moved the bone from rest. Null, disabled or incomplete entries
 * are skipped.
 */
using UnityEngine;
using System;

[Serializable]
public class FollowSpineData
{
  [SerializeField] private Transform lookAtObject;
  [SerializeField] private Transform target;
  [SerializeField] private float spineSpeed = 5;
  [SerializeField] private bool enabled = true;

  public Transform LookAtObject
  { get { return this.lookAtObject; } }
  public Transform Target
  { get { return this.target; } }
  public float SpineSpeed
  { get { return this.spineSpeed; } }
  public bool Enabled
  { get { return this.enabled; } }
  public Quaternion IdentityRotation
  { get; set; }
  public Quaternion LastRotation
  { get; set; }
  public Quaternion TargetRotation
  { get; set; }
}

public class FollowSpines : MonoBehaviour
{
  public bool UseYOnly = false;
  public FollowSpineData[] SpineDataList;

  private void Awake()
  {
    foreach (var data in SpineDataList)
    {
      if (data == null || data.LookAtObject == null)
        continue;
      data.IdentityRotation = data.LookAtObject.localRotation;
    }
  }
  private void LateUpdate()
  {
    DoSmoothLookAtDirection();
  }
  private void DoSmoothLookAtDirection()
  {
    foreach (var data in SpineDataList)
    {
      if (data == null || !data.Enabled)
        continue;
      if (data.LookAtObject == null || data.Target == null)
        continue;
      var prevRotation = data.LookAtObject.localRotation;

      data.TargetRotation = data.Target.rotation;
      // Slerp clamps its factor, so SpineSpeed 5 at 60 fps closes about 8 percent of the gap per
      // frame.
      data.LastRotation = Quaternion.Slerp(data.LastRotation, data.TargetRotation, data.SpineSpeed * Time.smoothDeltaTime);
      data.LookAtObject.rotation = data.LastRotation;
      if (UseYOnly)
      {
        var prevEuler = prevRotation.eulerAngles;
        data.LookAtObject.localEulerAngles = new Vector3(prevEuler.x, data.LookAtObject.localEulerAngles.y, prevEuler.z);
      }

      // prevRotation is this frame's animated pose, and its difference from the rest pose is
      // applied on top.
      var offset = prevRotation * Quaternion.Inverse(data.IdentityRotation);
      data.LookAtObject.rotation *= offset;
    }
  }
}
