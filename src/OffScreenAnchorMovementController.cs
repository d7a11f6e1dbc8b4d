/*
 * Places this object relative to the main camera each time the camera rig raises onCamRigEnabled:
 * by default 1.6 behind, 3.5 above and 0.45 to the right. It is then parented to the camera so it
 * follows it.
 */
using UnityEngine;

public class OffScreenAnchorMovementController : MonoBehaviour
{
	[SerializeField]
	private float ForwardOffset = -1.6f;
	[SerializeField]
	private float UpOffset = 3.5f;
	[SerializeField]
	private float RightOffset = 0.45f;

	private TALROVANCamRig3 camRig;

	private void Awake()
	{
		camRig = FindObjectOfType<TALROVANCamRig3>();
		
		if(camRig)
		{
			// Removing before adding keeps the handler subscribed only once.
			camRig.onCamRigEnabled -= MoveOffscreenAnchorBehindCamera;
			camRig.onCamRigEnabled += MoveOffscreenAnchorBehindCamera;
		}
	}

	private void OnDestroy()
	{
		if (camRig)
		{
			camRig.onCamRigEnabled -= MoveOffscreenAnchorBehindCamera;
		}
	}

	private void MoveOffscreenAnchorBehindCamera()
	{
		if (!Camera.main)
		{
			return;
		}
		transform.position = Camera.main.transform.position
			+ (Camera.main.transform.forward * ForwardOffset)
			+ (Camera.main.transform.up * UpOffset)
			+ (Camera.main.transform.right * RightOffset);

		transform.SetParent(Camera.main.transform);
	}
}
