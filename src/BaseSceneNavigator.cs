/*
 * Builds a scene menu from collectible categories when the object wakes. It loads every
 * CollectibleCategory asset under the collections Resources folder and drops the one whose scene
 * is active. It sorts the rest by ListIndex and creates one hidden item per category by cloning
 * the prefab. Subclasses hook in through Initialize, which is told whether any category has an
 * unlocked AR card, PositionItem, which lays out by index, and Cleanup, which runs on destroy.
 * Choosing an item raises InteractionCompleted, which SwitchToScene turns into a transition
 * request for that category's scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using CYTELIX.SceneTransitions;

public abstract class BaseSceneNavigator : MonoBehaviour
{
    [SerializeField]
    protected BaseSceneNavigationItem sceneNavigationItemPrefab;
    [SerializeField]
    protected Texture openedTexture;
    [SerializeField]
    protected Texture closedTexture;
    [SerializeField]
    private SceneType sceneType;
    /// <summary>
    /// Filled by CreateNavigationItems in category order; subclasses cast entries to their own item
    /// type.
    /// </summary>
    protected List<BaseSceneNavigationItem> navigationItems;

    private const string COLLECTIONS_PATH = "Collectibles/Collections/";

    protected virtual void Initialize(bool unlocked) { }
    protected virtual void Cleanup() { }
    protected virtual void PositionItem(BaseSceneNavigationItem item, int index) { }

    /// <summary>
    /// Every category gets an item whether or not it is unlocked; the returned count only covers
    /// categories with at least one unlocked AR card, and it decides the flag passed to Initialize.
    /// </summary>
    protected int CreateNavigationItems(List<CollectibleCategory> categories)
    {
        int activeItems = 0;
        navigationItems = new List<BaseSceneNavigationItem>();

        foreach (var category in categories)
        {
            int unlockedCount = 0;
            CollectibleItem firstUnlockedItem = null;
            // Picks the first collectible in list order that is both unlocked and an AR card, or
            // null if none; for example [locked, unlocked card A, unlocked card B] gives A and a
            // count of 2.
            for (int i = 0; i < category.Collectibles.Count; i++)
            {
                if (category.Collectibles[i].IsUnlocked && category.Collectibles[i].GetIsARCard)
                {
                    unlockedCount++;
                    if (firstUnlockedItem == null)
                    {
                        firstUnlockedItem = category.Collectibles[i];
                    }
                }
            }

            if (unlockedCount > 0)
            {
                activeItems++;
            }

            // Clones are parented under the prefab's own parent, so the prefab acts as an in-scene
            // template that is hidden afterwards.
            var sceneNavigationItem = Instantiate(sceneNavigationItemPrefab, sceneNavigationItemPrefab.transform.parent);
            // The list count before Add is this item's zero-based index, so PositionItem sees 0,
            // 1, 2 and so on.
            PositionItem(sceneNavigationItem, navigationItems.Count);
            sceneNavigationItem.Initialize(category.SceneName, category, firstUnlockedItem, category.MenuIcon, unlockedCount > 0);

            sceneNavigationItem.InteractionCompleted += SwitchToScene;
            navigationItems.Add(sceneNavigationItem);

            // Items start hidden; the subclass decides when to show them.
            sceneNavigationItem.gameObject.SetActive(false);
        }

        sceneNavigationItemPrefab.gameObject.SetActive(false);
        return activeItems;
    }

    protected void SwitchToScene(string sceneName, CollectibleCategory category, CollectibleItem item)
    {
        SceneTransitionManager.Instance.SwitchScenes(new ARTransitionPayload
        {
            TargetSceneType = sceneType,
            CustomSceneName = sceneName,
            Category = category,
            Item = item
        });
    }

    void Awake()
    {
        var categories = LoadCategories();
        int itemsCreated = CreateNavigationItems(categories);
        Initialize(itemsCreated > 0);
    }

    private List<CollectibleCategory> LoadCategories()
    {
        var categories = Resources.LoadAll<CollectibleCategory>(COLLECTIONS_PATH);
		List<CollectibleCategory> list = new List<CollectibleCategory>(categories);
        Scene scene = SceneManager.GetActiveScene();

        // Only the first category whose SceneName matches the active scene's name is removed; any
        // further matches stay in the menu.
        int index = list.FindIndex(delegate(CollectibleCategory category)
        {
            return category.SceneName == scene.name;
        });
        if (index != -1)
        {
            list.RemoveAt(index);
        }

        // OrderBy is a stable sort, so categories with equal ListIndex keep their load order.
        return list.OrderBy((c) => c.ListIndex).ToList();
    }

    void OnDestroy()
    {
        Cleanup();
    }
}
