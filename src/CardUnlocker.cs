using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Unlocks a scanned card: stores it for the menu, clears the scanner frame away and plays the
/// unlock animation, after which the frame is shown again for the next card.
/// </summary>
public class CardUnlocker : MonoBehaviour
{
    [SerializeField]
    private CollectibleUnlockAnimator unlockAnimator;

    [SerializeField]
    private ARTarget arTarget;

    /// <summary>
    /// Returns false for a null or already unlocked card; otherwise unlocks it, starts the unlock
    /// animation and returns true.
    /// </summary>
    public bool RegisterCard(CollectibleItem item)
    {
        if (item == null || item.IsUnlocked)
        {
            return false;
        }

        item.IsUnlocked = true;

        // Read back by the menu: ARCardScrollSnap focuses this card, MenuView scrolls to its
        // category, whose place is counted in ListIndex order.
        CollectibleCategory[] categories = Resources.LoadAll<CollectibleCategory>("Collectibles/Collections/");
        categories = categories.OrderBy(x => x.ListIndex).ToArray();

        PlayerPrefs.SetString("most_recent_ar_card_unlocked_name", item.GetImageResourceName);
        PlayerPrefs.SetInt("most_recent_unlocked_card_category_index", Array.IndexOf(categories, item.GetCategory));

        if (arTarget)
        {
            arTarget.TransitionOut();
        }

        // Assigned before PlayAnimation, which invokes it without a null check.
        unlockAnimator.OnCollectibleUnlockingDone = OnUnlockAnimationDone;
        unlockAnimator.PlayAnimation();

        return true;
    }

    private void OnUnlockAnimationDone()
    {
        if (arTarget)
        {
            arTarget.QuickShow();
        }
    }
}
