/*
 * Turns this object every frame to face the first TALROVANCamRigActivator found at Awake, or the
 * main camera if there is none, using world up.
 */
using UnityEngine;

public class HaloCustom : MonoBehaviour
{
    private TALROVANCamRigActivator cameraHolder;

    Camera currentcam;
    Transform currenttransform;

    private void Awake() {
         
         cameraHolder = FindObjectOfType<TALROVANCamRigActivator>();
         if(cameraHolder == null) {
             currentcam = Camera.main;
             currenttransform = currentcam.transform;
         } else {
             currenttransform = cameraHolder.transform;
         }
    }

    void Update()
    {
            transform.LookAt(currenttransform, Vector3.up);
    }
}
