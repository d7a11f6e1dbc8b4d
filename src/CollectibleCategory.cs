using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// One collection of cards with the world scene it opens, loaded from Resources
/// "Collectibles/Collections/". Whether its completion badge has been shown is kept in PlayerPrefs
/// under the category's name.
/// </summary>
public class CollectibleCategory : ScriptableObject
{
    [SerializeField] private string sceneName;
    [SerializeField] private int listIndex;
    [SerializeField] private Texture menuIcon;
    [SerializeField] private PostProcessingProfile postProcessingProfile;
    [SerializeField] private float navigationNodeSize = 1f;
    [SerializeField] private Sprite completionBadge;
    [SerializeField] private string categoryCompletionHeaderText;
    [SerializeField] private string categoryCompletionAreaText;

    public List<CollectibleItem> Collectibles;
    /// <summary>
    /// The groups CategoryView lays the cards out in.
    /// </summary>
    public CategoryContentFitter[] categoryContentFitter;
    public VFXData vfxData;
    /// <summary>
    /// The category whose background the home menu shows.
    /// </summary>
    public bool defaultVfxBackground;

    public string SceneName => sceneName;
    /// <summary>
    /// The category's place in the menus, lowest first.
    /// </summary>
    public int ListIndex => listIndex;
    public Texture MenuIcon => menuIcon;
    public PostProcessingProfile PostProcessingProfile => postProcessingProfile;
    public float NavigationNodeSize => navigationNodeSize;
    public Sprite CompletionBadge => completionBadge;
    public string CategoryCompletionHeaderText => categoryCompletionHeaderText;
    public string CategoryCompletionAreaText => categoryCompletionAreaText;

    /// <summary>
    /// Stored as 1 or 0, so the completion badge plays once across app launches.
    /// </summary>
    public bool IsMarkedCompleted
    {
        get
        {
            return PlayerPrefs.GetInt(name, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(name, value ? 1 : 0);
        }
    }

    /// <summary>
    /// True when the category has cards and every one is unlocked.
    /// </summary>
    public bool GetIsCategoryCompleted()
    {
        if (Collectibles == null || Collectibles.Count == 0)
        {
            return false;
        }

        return Collectibles.TrueForAll(item => item.IsUnlocked);
    }
}
