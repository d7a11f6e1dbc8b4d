/*
 * Shows or masks tagged child objects according to whether their CollectibleItem is unlocked. In
 * Awake, each tag-to-item pair in tagCardMaps is resolved to the renderers under children carrying
 * that tag. Renderers whose shader name contains one of the two Apollo names have their material
 * arrays remembered and are painted with lockedMaterial while locked. All other renderers are
 * disabled while locked. HandleTagMap applies the current state again and can be called after
 * unlock status changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TagUnlocker : MonoBehaviour 
{
    [Serializable]
    public class TagCardMap
    {
        public string tag;
        public CollectibleItem item;
    }
    [SerializeField]
    private Material lockedMaterial;

    [SerializeField]
    private List<TagCardMap> tagCardMaps = new List<TagCardMap>();
	/// <summary>
	/// One cached entry per tagCardMaps entry, in the same order, rebuilt by CacheMaterials.
	/// </summary>
	private List<GameobjectItemMap> items = new List<GameobjectItemMap>();

    void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// The cache must be built first because HandleTagMap only walks the cache and never reads
    /// tagCardMaps.
    /// </summary>
    public void Initialize()
    {
        CacheMaterials();
        HandleTagMap();
    }

    /// <summary>
    /// The new pair is not applied until Initialize runs again and rebuilds the cache.
    /// </summary>
    public void AddToTagMap(CollectibleItem item, string tag)
    {
        TagCardMap map = new TagCardMap();
        map.item = item;
        map.tag = tag;
        tagCardMaps.Add(map);
    }

    public void HandleTagMap()
    {
        foreach (var item in items)
        {
            item.HandleUnlock();
        }
    }

    private List<GameObject> GetChildrenWithTag(string mappedTag)
    {
        var list = new List<GameObject>();
        // Passing true includes inactive descendants, and the result also contains this object's
        // own Transform, so its tag can match too.
        var children = GetComponentsInChildren<Transform>(true);
        foreach (var child in children)
        {
            if (child.tag == mappedTag)
            {
				list.Add(child.gameObject);
            }
        }
        return list;
    }

    /// <summary>
    /// Matches entries by item reference and deactivates every child carrying their tags; renderer
    /// and material state is left as it is.
    /// </summary>
    public void HideItem(CollectibleItem item)
    {
        foreach (var map in tagCardMaps)
        {
            if (map.item != item) continue;
            var gameobjectsWithTag = GetChildrenWithTag(map.tag);
            foreach (var gameObject in gameobjectsWithTag)
            {
                gameObject.SetActive(false);
            }
        }
    }

    private void CacheMaterials()
    {
        // Clearing first makes a repeated Initialize rebuild the cache instead of appending
        // duplicates.
        items.Clear();
        foreach (var map in tagCardMaps)
        {
            var gameobjectsWithTag = GetChildrenWithTag(map.tag);
            List<Renderer> allChildrenRenderers = new List<Renderer>();
            foreach (var go in gameobjectsWithTag)
            {
                var renderers = go.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    // Tagged objects can be nested, and a parent's renderer search already returns
                    // its tagged child's renderers, so this check stops a renderer from being
                    // listed twice.
                    if (allChildrenRenderers.Contains(renderer)) continue;
                    allChildrenRenderers.Add(renderer);
                }
            }
            var gameobjectItemMap = CreateMap(map.item, allChildrenRenderers);
            items.Add(gameobjectItemMap);
        }
    }

    class GameobjectItemMap
    {
        public CollectibleItem item;
        private Material lockedMaterial;
        public List<Renderer> renderersToDisable = new List<Renderer>();
        /// <summary>
        /// Maps each material-swapped renderer to the array it had at cache time, which is restored
        /// on unlock.
        /// </summary>
        public Dictionary<Renderer, Material[]> originalMaterialMap = new Dictionary<Renderer, Material[]>();

        public GameobjectItemMap(Material lockedMaterial)
        {
            this.lockedMaterial = lockedMaterial;
        }

        /// <summary>
        /// A locked renderer with three materials gets [locked, locked, locked], keeping its slot
        /// count; an unlocked one gets its captured array back. Renderers outside the map are only
        /// enabled or disabled.
        /// </summary>
        public void HandleUnlock()
        {
            foreach (var entry in originalMaterialMap)
            {
                Renderer renderer = entry.Key;
                if (this.item.IsUnlocked)
                {
                    renderer.materials = entry.Value;
                }
                else
                {
                    var list = new List<Material>();
                    for (int i = 0; i < renderer.materials.Length; i++)
                    {
                        list.Add(lockedMaterial);
                    }
                    renderer.materials = list.ToArray();
                }
            }
            foreach (var renderer in renderersToDisable)
            {
                renderer.enabled = this.item.IsUnlocked;
            }
        }
    }

	private TagUnlocker.GameobjectItemMap CreateMap(CollectibleItem item, List<Renderer> allChildrenRenderers)
    {
		TagUnlocker.GameobjectItemMap gameobjectItemMap = new TagUnlocker.GameobjectItemMap(lockedMaterial);
        gameobjectItemMap.item = item;
        foreach (Renderer renderer in allChildrenRenderers)
        {
            // Shader names are matched by substring on the first material, so any shader whose
            // name contains either string takes the material-swap path.
            if (renderer.material.shader.name.Contains("Apollo/CondensedMetals") || renderer.material.shader.name.Contains("Apollo/MetalTextured"))
            {
                GenerateOriginalMaterialMap(gameobjectItemMap, renderer);
            }
            else
            {
                gameobjectItemMap.renderersToDisable.Add(renderer);
            }
        }
        return gameobjectItemMap;
    }

    private void GenerateOriginalMaterialMap(TagUnlocker.GameobjectItemMap itemMap, Renderer renderer)
    {
        // Dictionary.Add throws on a key already present, so a renderer that is already recorded
        // is skipped.
        if (itemMap.originalMaterialMap.ContainsKey(renderer))
        {
            return;
        }
        // Captured before any swap, so later HandleUnlock calls can restore these materials.
        var originalMaterials = renderer.materials;
        itemMap.originalMaterialMap.Add(renderer, originalMaterials);
    }
}
