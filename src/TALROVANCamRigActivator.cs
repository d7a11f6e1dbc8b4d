/*
 * Finds the camera rig once in Awake and hides its UI overlays. It then reacts to scene-transition
 * events. After a scene loads, it enables the rig in VR or 360 mode based on the target scene
 * type. When the opaque overlay comes in, it hides the overlays, and when the overlay goes out, it
 * shows them. If no rig was found, an error is logged and every event is ignored.
 */
using CYTELIX.SceneTransitions;
using UnityEngine;

public class TALROVANCamRigActivator : MonoBehaviour, ITransitionEventListener
{
    private TALROVANCamRig3 camrig;
   
    void Awake()
    {
        camrig = FindObjectOfType<TALROVANCamRig3>();
        
        if (camrig != null)
        {
            camrig.HideUIOverlays();
        }
        else
        {
            Debug.LogError("TALROVANCamRigActivator ERROR: Unable to find TALROVANCamRig3 in scene.");
        }
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
    {
        // A null payload skips enabling, because the target scene type cannot be read from it.
        if(type == SceneChangeEventType.AfterSceneLoad && transitionPayload != null)
        {
            // Every target scene type other than GameSceneVR selects 360 mode.
            var inVR = transitionPayload.TargetSceneType == SceneType.GameSceneVR;

            if (camrig != null)
            {
                camrig.Enable(inVR);
            }
        }
        // These checks are independent ifs, but a single event type matches at most one of them.
        if(type == SceneChangeEventType.OverlayOpaqueIn)
        {
            if(camrig != null)
            {
                camrig.HideUIOverlays();
            }
        }
        if(type == SceneChangeEventType.OverlayOpaqueOut)
        {
            if (camrig != null)
            {
                camrig.ShowUIOverlays();
            }
        }
    }
}
