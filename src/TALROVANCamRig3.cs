/*
 * Switches between two camera containers, one holding a 360 mouse-look camera and one holding a VR
 * stereo renderer. Awake gathers component references from both containers and turns both off.
 * Enable turns exactly one on, refreshes the references and settles the audio listeners. It then
 * resets orientation, starts the screen fades and raises onCamRigEnabled. The remaining public
 * methods forward to whichever referenced components exist, and a null reference is skipped.
 */
using DG.Tweening;
using UnityEngine;

public class TALROVANCamRig3 : MonoBehaviour
{
    [SerializeField]
    private GameObject container360;
    [SerializeField]
    private GameObject containerVR;

    [SerializeField]
    private bool autoEnableOnStart;

    [SerializeField]
    private bool autoEnableInVR;

    /// <summary>
    /// Filled by InitReferences from containerVR's children, including inactive ones; stays null if
    /// there is none.
    /// </summary>
    public TALROVANStereoRender StereoRender { get; internal set; }
    public TALROVANMouse360Cam MouseCam360 { get; internal set; }

    public delegate void OnCamRigEnabled();
    /// <summary>
    /// Public field invoked at the end of Enable; assigning with = replaces earlier subscribers.
    /// </summary>
    public OnCamRigEnabled onCamRigEnabled;

    private AudioListener audioListener360;
    private AudioListener audioListenerVR;

    void Awake()
    {
        InitReferences();
        // Both containers start inactive, so the rig is off until Enable or Disable runs.
        container360.SetActive(false);
        containerVR.SetActive(false);
    }

    private void Start()
    {
        if (autoEnableOnStart)
        {
            Enable(autoEnableInVR);
        }
    }

    //-PUBLIC
    public void Enable(bool vr)
    {
        // For example, vr = true activates only the VR container and deactivates the 360 one.
        container360.SetActive(!vr);
        containerVR.SetActive(vr);

        InitReferences();
        // The newly active container's own listener is included in this count, so any second
        // listener in the scene makes the rig turn off both of its own listeners.
        if (FindObjectsOfType<AudioListener>().Length > 1)
        {
            Debug.LogWarning("TALROVANCamRig3 Warning: too many audio listeners, disabling mine!");
            EnableAudioListeners(false);
        }else
        {
            EnableAudioListeners(true);
        }

        // Orientation is reset before the fade-in begins, so the new view appears already reset.
        ResetOrientation();
        FadeIn();

        if (onCamRigEnabled != null)
        {
            onCamRigEnabled();
        }
    }

    public void HideUIOverlays()
    {
        if (StereoRender != null) { StereoRender.HideUIOverlays(); }
    }
    public void ShowUIOverlays()
    {
        if (StereoRender != null) { StereoRender.ShowUIOverlays(); }
    }

    public void Disable()
    {
        container360.SetActive(false);
        containerVR.SetActive(false);
    }

    public void ResetOrientation()
    {
        if (MouseCam360 != null) { MouseCam360.ResetOrientation(); }
        if (StereoRender != null) { StereoRender.ResetOrientation(); }    
    }

    public void TweenYaw(float targetYaw, float travelTime, Ease ease)
    {
        // Only components in an active hierarchy are tweened, so the inactive mode keeps its
        // current yaw.
        if (MouseCam360 != null && MouseCam360.gameObject.activeInHierarchy) { MouseCam360.TweenYaw(targetYaw, travelTime, ease); }
        if (StereoRender != null && StereoRender.gameObject.activeInHierarchy) { StereoRender.TweenYaw(targetYaw, travelTime, ease); }
    }

    [ContextMenu("FadeOut")]
    public void FadeOut()
    {
        // Without includeInactive, only fades under the active container are found and faded.
        var screenFades = GetComponentsInChildren<TALROVANScreenFade>();

        foreach(var sf in screenFades)
        {
            sf.FadeOut();
        }
    }
    [ContextMenu("FadeIn")]
    public void FadeIn()
    {
        var screenFades = GetComponentsInChildren<TALROVANScreenFade>();

        foreach (var sf in screenFades)
        {
            sf.FadeIn();
        }
    }

    public bool IsInVR()
    {
        // Uses activeSelf, so the result reflects the container's own flag even when the rig
        // itself is inactive.
        return containerVR.activeSelf;
    }

    private void InitReferences()
    {
        // Passing true searches inactive children too, so references resolve while both containers
        // are off.
        StereoRender = containerVR.GetComponentInChildren<TALROVANStereoRender>(true);
        MouseCam360 = container360.GetComponentInChildren<TALROVANMouse360Cam>(true);

        audioListenerVR = containerVR.GetComponentInChildren<AudioListener>(true);
        audioListener360 = container360.GetComponentInChildren<AudioListener>(true);
    }

    private void EnableAudioListeners(bool enabled)
    {
        // The chained assignment gives both listeners the same enabled state.
        audioListener360.enabled = audioListenerVR.enabled = enabled;
    }
}
