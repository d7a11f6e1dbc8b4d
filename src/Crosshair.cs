/*
 * Drives a gaze crosshair each frame once Start has found a GazeCaster. When the gazed listener
 * asks for a cursor change, scale tweens swap the default graphic for the focused one, and the
 * loader material's "_Value" follows the listener's focus percentage. The default graphic's
 * "_Alpha" fades toward 1 while proximity is detected and toward 0 otherwise. During proximity,
 * the crosshair also moves to just before the hit distance and rescales to keep a constant
 * on-screen size. The isFocused flag makes the tweens start only on focus transitions, not on
 * every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Crosshair : MonoBehaviour
{
    [SerializeField] private Image defaultCrosshair;
    [SerializeField] private GameObject focusedCrosshair;
    [SerializeField] private Image loaderImage;

    /// <summary>
    /// Looked up only once in Start; if none exists then, Update returns early for the life of this
    /// component.
    /// </summary>
    private GazeCaster gazeCaster;

    [SerializeField] private float proximityAlphaTweenSpeed = 2f;
    [SerializeField] private float frustumHeightPercentage = 0.15f;

    /// <summary>
    /// Subtracted from the proximity distance, so the crosshair is placed 0.01 units nearer than
    /// the detected hit.
    /// </summary>
    private float distanceOffset = 0.01f;
    
    private bool isFocused;
    /// <summary>
    /// Holds only the most recently started tween, which is the default crosshair's, because the
    /// focused crosshair's tween is overwritten right after it starts.
    /// </summary>
    private Tweener tweener;
    /// <summary>
    /// Kept in 0 to 1 by the Min and Max clamps in UpdateProximityAlpha.
    /// </summary>
    private float currentProximityAlpha;
    private Vector3 identitySize;

    void Start()
    {
        gazeCaster = FindObjectOfType<GazeCaster>();
        
        
        focusedCrosshair.transform.localScale = Vector3.zero;
        defaultCrosshair.transform.localScale = Vector3.one;
        loaderImage.material.SetFloat("_Value", 0);

        // The base scale that UpdateProximityDistance multiplies, so it must be read here before
        // any proximity rescaling happens.
        identitySize = transform.localScale;
    }

    private void Update()
    {
        if (gazeCaster == null)
            return;
        
        UpdateLoader();
        UpdateProximityAlpha();
        UpdateProximityDistance();
    }

    private void UpdateProximityAlpha()
    {
        var proximityAlpha = gazeCaster.ProximityDetected ? 1f : 0f;

        // Each frame moves the alpha by deltaTime times speed: at 60 fps with speed 2, each step
        // is about 0.033, so a full fade takes about 0.5 s.
        if (currentProximityAlpha < proximityAlpha)
        {
            currentProximityAlpha = Mathf.Min(1f, currentProximityAlpha + Time.deltaTime * proximityAlphaTweenSpeed);
        }
        else
        {
            currentProximityAlpha = Mathf.Max(0f, currentProximityAlpha - Time.deltaTime * proximityAlphaTweenSpeed);
        }
        
        defaultCrosshair.material.SetFloat("_Alpha", currentProximityAlpha);
    }

    void UpdateLoader()
    {
        // Runs every frame, but Focus and Unfocus act only on a change of isFocused; the loader
        // value, by contrast, is refreshed every frame while focused.
        if (gazeCaster.CurrentListener != null && gazeCaster.CurrentListener.ChangeCursorOnFocus)
        {
            Focus();
            loaderImage.material.SetFloat("_Value", gazeCaster.CurrentListener.FocusPercentage);
        }
        else
        {
            Unfocus();
        }
        
    }

    void Focus()
    {
        if (!isFocused)
        {
            if (tweener != null)
            {
                tweener.Kill();
            }

            // A shrink from an unfocus under 0.1 s ago would outlast this grow and leave it hidden.
            focusedCrosshair.transform.DOKill();
            tweener = focusedCrosshair.transform.DOScale(Vector3.one, 0.06f);
            // Overwrites the reference, so the focused crosshair's tween keeps running but can no
            // longer be killed through tweener.
            tweener = defaultCrosshair.transform.DOScale(Vector3.zero, 0.1f);
            
            isFocused = true;
        }
    }

    void Unfocus()
    {
        if (isFocused)
        {
            if (tweener != null)
            {
                tweener.Kill();
            }
            
            tweener = focusedCrosshair.transform.DOScale(Vector3.zero, 0.1f);
            tweener = defaultCrosshair.transform.DOScale(Vector3.one, 0.06f);

            // Empties the loader when focus is lost; while focused it is rewritten every frame
            // instead.
            loaderImage.material.SetFloat("_Value", 0);
            
            isFocused = false;
        }
    }

    private void UpdateProximityDistance()
    {
        // Without proximity or a main camera, position and scale keep whatever values they had
        // last.
        if (gazeCaster.ProximityDetected && Camera.main != null)
        {        
            var distance = gazeCaster.ProximityDistance - distanceOffset;

            // Frustum height at that distance is 2·d·tan(fov/2): with fov 60 and d 2, it is ≈ 2.31,
            // and at 15% the scale is ≈ 0.35. This keeps the on-screen size constant.
            var frustumHeight = 2.0f * distance * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var s = frustumHeight * frustumHeightPercentage;
                
            // Places the crosshair on its parent's local z axis at the offset distance.
            transform.localPosition = new Vector3(0, 0, distance);
            transform.localScale = identitySize * s;
        }
    }
}
