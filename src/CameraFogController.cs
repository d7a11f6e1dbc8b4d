using UnityEngine;

/// <summary>
/// Camera fog controller.
/// This is a temp fix until the fog depth issue in Unity gets fixed.
/// </summary>
public class CameraFogController : MonoBehaviour {
    bool savedFog = false;

    /// <summary>
    /// Fog is off only while this camera renders and is restored afterwards, so other cameras keep
    /// the scene setting.
    /// </summary>
    void OnPreRender() {
        savedFog = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    void OnPostRender() {
        RenderSettings.fog = savedFog;
    }
}
