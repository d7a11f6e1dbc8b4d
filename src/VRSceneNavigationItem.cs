/*
 * A gaze-driven entry for the scene menu. When its GazeListener reports a completed gaze, it
 * raises InteractionCompleted with the stored key, category and item. Initialize applies the
 * texture and dims locked items to alpha 0.15. It makes locked items non-interactable and hands
 * the gaze animator the current scale as the resting size.
 */
using UnityEngine;

[RequireComponent(typeof(GazeListener), typeof(Renderer), typeof(GazeButtonAnimator))]
public class VRSceneNavigationItem : BaseSceneNavigationItem
{
    private GazeListener gazeListener;
    private Renderer textureRenderer;
    private GazeButtonAnimator gazeAnimator;

    /// <summary>
    /// Whether the item is currently gazed at; keeps the parent menu from collapsing
    /// </summary>
    public bool IsBeingFocused { get { return gazeListener.IsFocusing; } }

    void Awake()
    {
        gazeListener = GetComponent<GazeListener>();
        textureRenderer = GetComponent<Renderer>();
        gazeAnimator = GetComponent<GazeButtonAnimator>();

        gazeListener.GazeCompleteSignal.AddListener(OnGazeCompleted);
    }
    void OnDestroy()
    {
        gazeListener.GazeCompleteSignal.RemoveListener(OnGazeCompleted);
    }

    public override void Initialize(string key, CollectibleCategory category, CollectibleItem item, Texture texture, bool unlocked)
    {
        base.Initialize(key, category, item, texture, unlocked);
        textureRenderer.material.mainTexture = texture;

        SetAlpha(unlocked ? 1f : 0.15f);
        // CreateNavigationItems calls PositionItem before Initialize, so this records the scale
        // the navigator has just assigned.
        gazeAnimator.SetInitialSize(transform.localScale);
        gazeListener.Interactable = unlocked;
    }

    private void SetAlpha(float value)
    {
        // Covers every MeshRenderer on the item and its children, including inactive ones.
        var childRenderers = GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < childRenderers.Length; i++)
        {
            if (childRenderers[i].material != null)
            {
                childRenderers[i].material.SetFloat("_Alpha", value);
            }
        }
    }

    private void OnGazeCompleted()
    {
        if (InteractionCompleted != null)
        {
            InteractionCompleted(key, category, item);
        }
    }
}
