/*
 * Spins this object about its local up axis, turning faster while the Orbitor lies behind the main
 * camera.
 */
using UnityEngine;

public class RotationalOrbitter : MonoBehaviour 
{
  /// <summary>
  /// BASIC ROTATING SCRIPT
  /// This is a very basic rotating script for static models.
  /// </summary>
  [SerializeField] private GameObject Orbitor;
  [SerializeField] private float OrbittingSpeed = 5f;
  [SerializeField] private float OutOfViewOrbittingSpeed = 15;
  [SerializeField] private bool Clockwise = true;

  private Vector3 OldRot;
  private Vector3 NewRot;

  private void Start() 
  {
    if (Orbitor)
      Orbitor.gameObject.transform.eulerAngles  = new Vector3(0, Clockwise ? 90 : -90, 0);
  }
      
  private void Update()
  {
      Update_RotateAround();
  }
  void Update_RotateAround()
  {
    if (Orbitor == null)
      return;

    var dirFromCameraToOrbitor = ((Orbitor.gameObject.transform.position) - Camera.main.transform.position).normalized;
    var angleFromMainCamera = Vector3.Dot(Camera.main.transform.forward, dirFromCameraToOrbitor);
    // A negative dot means the Orbitor is more than 90 degrees off the camera's view, so the
    // defaults spin at 15 instead of 5 degrees per second.
    var outFovActive = angleFromMainCamera < 0f;

    var rotSpeed = outFovActive ? OutOfViewOrbittingSpeed : OrbittingSpeed;
    transform.Rotate(Vector3.up, (Clockwise ? rotSpeed : -rotSpeed) * Time.deltaTime);
  }
}
