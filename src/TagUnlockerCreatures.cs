/*
 * Shows this object on Start only if its collectible item is unlocked.
 */
using UnityEngine;

public class TagUnlockerCreatures : MonoBehaviour
{
    [SerializeField]
    private CollectibleItem collectibleItem;

    void Start()
    {
        gameObject.SetActive(collectibleItem.IsUnlocked);
    }
}
