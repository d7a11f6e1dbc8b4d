/*
 * Relays the camera's render callbacks, which Unity calls on a component beside the camera, to
 * delegates that other code assigns. PostRender always runs before LatePostRender. When no image
 * handler is set, the frame is copied through unchanged.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///  Forwards Unity camera call events onto custom handler.
/// For example RenderTarget the VR side-by-side stereo render
/// </summary>
public class TALROVANRenderEventDispatcher : MonoBehaviour
{
    #region Public methods
    [HideInInspector]
    public UnityAction PreRender;

    [HideInInspector]
    public UnityAction PostRender;

    [HideInInspector]
    public UnityAction LatePostRender;

    /// <summary>
    /// An assigned handler must itself write to destination. The default Blit runs only when this
    /// is null.
    /// </summary>
    [HideInInspector]
    public UnityAction<RenderTexture, RenderTexture> RenderImage;
    #endregion

    #region Private
    private Transform myTransform;
    #endregion

    #region MonoBehaviour interface
    private void Start()
    {
        myTransform = transform;
    }

    private void OnPreRender()
    {
        if (PreRender != null)
            PreRender();
    }

    private void OnPostRender()
    {
        if (PostRender != null)
            PostRender();

        if (LatePostRender != null)
            LatePostRender();
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (RenderImage != null)
            RenderImage(source, destination);
        else
            Graphics.Blit(source, destination);
    }
    #endregion
}
