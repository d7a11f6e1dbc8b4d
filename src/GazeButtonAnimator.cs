/*
 * Drives a gaze button's visuals from its GazeListener. On focus the transform tweens to
 * focusScaleOffset times its base scale, and on gaze out it tweens back. Each frame the listener's
 * FocusPercentage is copied into a material float. Show and Hide fade a material alpha property
 * and toggle the collider. The base scale comes from SetInitialSize, or from localScale in Start
 * when nothing set it earlier. Awake finds the listener before OnEnable subscribes to its signals,
 * and OnDisable removes those subscriptions.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// <see cref="GazeListener"/>的辅助组件，负责播放单个按钮注视时进度条播放、放大收缩特效。
/// </summary>
[RequireComponent(typeof(GazeListener))]
public class GazeButtonAnimator : MonoBehaviour
{
    Collider myCollider;
    GazeListener listener;
    [SerializeField]
    MeshRenderer meshRenderer;

    public bool forceLockedOnShow = true;

    [SerializeField]
    string gazePercentagePropertyName = "_GazePercentage";
    [SerializeField]
    string alphaFadePropertyName = "_Alpha";

    [SerializeField]
    float focusScaleOffset = 1.3f;
    [SerializeField]
    float focusTweenDuration = 0.5f;
    [SerializeField]
    float hideShowDuration = 0.5f;

    float currentPercentage;
    Vector3 focusIdentityScale;
    /// <summary>
    /// Starts true, so calling Show on a fresh button does nothing until Hide has run.
    /// </summary>
    bool isVisible = true;
    bool initialSizeSet;
    float percentage;

    void Awake()
    {
        myCollider = GetComponentInChildren<Collider>();
        listener = GetComponentInChildren<GazeListener>();
    }

    void Start()
    {
        if (!initialSizeSet)
        {
            SetInitialSize(transform.localScale);
        }
    }

    public void Show()
    {
        SetState(true);
    }

    public void Hide()
    {
        SetState(false);
    }

    public void SetInitialSize(Vector3 size)
    {
        initialSizeSet = true;
        focusIdentityScale = size;
    }

    void SetState(bool state)
    {
        if (isVisible == state)
        {
            return;
        }
        if (myCollider != null)
        {
            myCollider.enabled = state;
        }
        if (meshRenderer.material != null)
        {
            // When showing a button whose listener is not focusing, the listener is made
            // interactable during the fade and set non-interactable again by ReleaseGazeListener
            // once the fade completes.
            if (forceLockedOnShow && state && listener != null && !listener.IsFocusing)
            {
                listener.Interactable = true;
                meshRenderer.material.DOFloat(state ? 1 : 0, alphaFadePropertyName, hideShowDuration).OnComplete(ReleaseGazeListener);
            }else
            {
                meshRenderer.material.DOFloat(state ? 1 : 0, alphaFadePropertyName, hideShowDuration);
            }
        }
        isVisible = state;
    }

    void ReleaseGazeListener()
    {
        if (listener != null)
        {
            listener.Interactable = false;
        }
    }

    void OnEnable()
    {
        if (listener != null)
        {
            listener.TakeFocusSignal.AddListener(TakeFocus);
            listener.GazeOutSignal.AddListener(LooseFocus);
        }
    }

    void OnDisable()
    {
        if (listener != null)
        {
            listener.TakeFocusSignal.RemoveListener(TakeFocus);
            listener.GazeOutSignal.RemoveListener(LooseFocus);
        }
    }

    void TakeFocus()
    {
        // With a base scale of (1,1,1) and the default offset 1.3, the button grows to
        // (1.3,1.3,1.3) over 0.5 seconds.
        transform.DOScale(focusIdentityScale * focusScaleOffset, focusTweenDuration);
    }

    void LooseFocus()
    {
        transform.DOScale(focusIdentityScale, focusTweenDuration);
    }

    void Update()
    {
        // While hidden, percentage keeps its last value, so the material stops following the
        // listener.
        if (isVisible)
        {
            percentage = listener.FocusPercentage;
        }
        // Writes the material only when the value changed since the previous frame.
        if (currentPercentage != percentage && meshRenderer.material != null)
        {
            meshRenderer.material.SetFloat(gazePercentagePropertyName, percentage);
        }
        currentPercentage = percentage;
    }
}
