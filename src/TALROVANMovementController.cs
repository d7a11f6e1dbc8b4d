/*
 * Makes this object follow the first TALROVANMovementAnchor found in the scene. It copies only the
 * anchor's position, not its rotation. Awake finds the anchor, Start moves onto it, and Update
 * keeps following either exactly or smoothly. Without an anchor it does nothing.
 */
using DG.Tweening;
using UnityEngine;

public class TALROVANMovementController : MonoBehaviour
{
    #region Properties
    private GameObject FollowTarget;

    [SerializeField]
    private float FollowSpeed = 20f;

    [SerializeField]
    private bool FollowInstant = true;
    #endregion

    #region MonoBehaviour methods
    private void Awake()
    {
        TALROVANMovementAnchor anchor = FindObjectOfType<TALROVANMovementAnchor>();
        if (anchor != null)
            FollowTarget = anchor.gameObject;
    }

    private void Start()
    {
        if (!FollowTarget)
        {
            return;
        }

        transform.position = FollowTarget.transform.position;
    }

    private void Update()
    {
        if (!FollowTarget)
        {
            return;
        }

        if (FollowInstant)
        {
            transform.position = FollowTarget.transform.position;
        }
        else
        {
            // Closes the share deltaTime times FollowSpeed of the gap each frame. Example: speed
            // 20 at deltaTime 0.02 closes 40%. Values of 1 or more snap to the target.
            transform.position = Vector3.Lerp(transform.position, FollowTarget.transform.position, Time.deltaTime * FollowSpeed);
        }
    }
    #endregion

}
