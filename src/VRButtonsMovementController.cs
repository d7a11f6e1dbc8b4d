/*
 * Moves this object onto the first VRButtonsMovementAnchor found at Awake and then tracks it every
 * frame, copying its rotation directly and its position either directly or by easing.
 */
using UnityEngine;

public class VRButtonsMovementController : MonoBehaviour
{
    private GameObject FollowTarget;
    [SerializeField] private float FollowSpeed = 20f;
    [SerializeField] private bool FollowInstant = true;

    private void Awake()
    {
        // Without an anchor FollowTarget stays null, and the guards below skip following.
        VRButtonsMovementAnchor anchor = FindObjectOfType<VRButtonsMovementAnchor>();
        FollowTarget = anchor != null ? anchor.gameObject : null;
    }

    void Start()
    {
        if(!FollowTarget) return;
        
        // Snapping here makes the eased mode start at the anchor.
        this.transform.position = FollowTarget.transform.position;
    }

    void Update()
    {
        if(!FollowTarget) return;

        if (FollowInstant)
        {
            this.transform.position = FollowTarget.transform.position;
            this.transform.rotation = FollowTarget.transform.rotation;
        }
        else
        {
            // With speed 20 at 60 fps the factor is about 0.33, closing a third of the gap per
            // frame; Lerp clamps the factor at 1.
            this.transform.position = Vector3.Lerp(this.transform.position, FollowTarget.transform.position, Time.deltaTime * this.FollowSpeed);
            this.transform.rotation = FollowTarget.transform.rotation;    
        }
    }
}
