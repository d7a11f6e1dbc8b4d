/*
 * A UI button entry for the scene menu. Initialize also shows the given texture, and each click
 * raises InteractionCompleted with the key, category and item stored by the base class.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UISceneNavigationItem : BaseSceneNavigationItem
{
    [SerializeField]
    private RawImage image;
    private Button button;

    public override void Initialize(string key, CollectibleCategory category, CollectibleItem item, Texture texture, bool Unlocked)
    {
        base.Initialize(key, category, item, texture, Unlocked);
        image.texture = texture;
    }

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonClicked);
    }

    /// <summary>
    /// Removes the listener added in Awake.
    /// </summary>
    void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        if (InteractionCompleted != null)
        {
            InteractionCompleted(key, category, item);
        }
    }
}
