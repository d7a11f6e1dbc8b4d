using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades its camera's view from black and back by tweening the alpha of the fade material, which
/// is drawn over the whole view after the camera renders. Added to cameras at runtime, which then
/// assign Material.
/// </summary>
public class TALROVANScreenFade : MonoBehaviour
{
    public Material Material;

    [SerializeField]
    private float fadeTime = 1f;

    private Texture2D white;
    private Tween fadeTween;

    private void Awake()
    {
        // The material colours this texture, so it only needs to cover the view in opaque white.
        white = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        white.SetPixel(0, 0, Color.white);
        white.Apply(updateMipmaps: false, makeNoLongerReadable: true);
    }

    private void OnDestroy()
    {
        if (fadeTween != null)
        {
            fadeTween.Kill();
        }
        Destroy(white);
    }

    /// <summary>
    /// Starts from black and fades to a clear view.
    /// </summary>
    public void FadeIn()
    {
        SetAlpha(1f);
        TweenAlpha(0f);
    }

    /// <summary>
    /// Fades from the current alpha to black.
    /// </summary>
    public void FadeOut()
    {
        TweenAlpha(1f);
    }

    private void TweenAlpha(float alpha)
    {
        if (fadeTween != null)
        {
            fadeTween.Kill();
        }

        fadeTween = DOTween.To(() => { return Material.color.a; }, SetAlpha, alpha, fadeTime);
    }

    private void SetAlpha(float alpha)
    {
        Color color = Material.color;
        color.a = alpha;
        Material.color = color;
    }

    private void OnPostRender()
    {
        // Nothing is drawn while the view is clear.
        if (Material.color.a <= 0f)
        {
            return;
        }

        GL.PushMatrix();
        GL.LoadPixelMatrix(0f, Screen.width, Screen.height, 0f);
        Graphics.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), white, Material);
        GL.PopMatrix();
    }
}
