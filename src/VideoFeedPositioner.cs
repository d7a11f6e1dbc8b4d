/*
 * Keeps a floating description panel on one of two anchors. On Start, the 360 anchor is reparented
 * under the rig's mouse camera and the VR anchor under the scene's VRSceneNavigator, and each
 * keeps its local offset. Every LateUpdate, the panel copies the world pose of the VR anchor when
 * the rig reports VR, and of the 360 anchor otherwise.
 */
using UnityEngine;

public class VideoFeedPositioner : MonoBehaviour
{
    [SerializeField]
    private Transform anchor360;

    [SerializeField]
    private Transform anchorVR;
    [SerializeField]
    private GameObject floatingDescription;

    private TALROVANCamRig3 camRig;

    void Start()
    {
        camRig = FindObjectOfType<TALROVANCamRig3>();
        if (camRig != null && camRig.MouseCam360 != null)
        {
            SetParent(anchor360, camRig.MouseCam360.transform);
        }

        var navigator = FindObjectOfType<VRSceneNavigator>();
        if (navigator != null)
        {
			SetParent(anchorVR, navigator.transform);
        }
    }

    /// <summary>
    /// Assigning parent keeps the world pose, so the saved local values are written back to keep
    /// the same offset relative to the new parent.
    /// </summary>
    void SetParent(Transform anchor, Transform parent)
    {
        var tempPos = anchor.localPosition;
        var tempRotation = anchor.localRotation;
        anchor.parent = parent;
        anchor.localPosition = tempPos;
        anchor.localRotation = tempRotation;
    }

    void LateUpdate()
    {
        // Without a rig or either anchor, the panel is left where it is.
        if (camRig == null || anchor360 == null || anchorVR == null) return;

        if (camRig.IsInVR())
        {
            floatingDescription.transform.position = anchorVR.position;
            floatingDescription.transform.rotation = anchorVR.rotation;
        }
        else
        {
            floatingDescription.transform.position = anchor360.position;
            floatingDescription.transform.rotation = anchor360.rotation;
        }
    }
}
