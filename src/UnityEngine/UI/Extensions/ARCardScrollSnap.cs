/*
 * Snaps a horizontal ScrollRect of card views so that one card settles at this object's centre and
 * is shown selected. Initialize drops era images, deselects all cards and picks a starting target.
 * Each Update then selects the target, picks a new target when the view overscrolls or when a
 * released drag has slowed near a card, and steers the scroll velocity toward the target. Starting
 * a drag clears the target and stops the steering; releasing it arms the slow-down check.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extensions
{
[RequireComponent(typeof(ScrollRect))]
[AddComponentMenu("UI/Extensions/AR Card Scroll Snap")]
public class ARCardScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private ScrollRect scrollRect;
    private List<CollectibleItemView2D> collectibleItems = new List<CollectibleItemView2D>();
    private bool needsSnapping;
    private bool isSnapping;
    private CollectibleItemView2D snapTarget;

    public void Initialize(List<CollectibleItemView2D> items) 
    {
        // Era images stay in the scroll content but are never snap targets or selected here.
        CollectibleItemView2D[] nonErasArray = Array.FindAll(items.ToArray(), item => item.Item.IsEraImage == false);
        collectibleItems = nonErasArray.ToList();

        scrollRect = transform.GetComponent<ScrollRect>();

        foreach (CollectibleItemView2D item in collectibleItems)
            item.Deselect(true);

        // FindInitializationSnapTarget uses First, so at least one non-era item must have the
        // primary flag or this throws.
        isSnapping = true;
        snapTarget = FindInitializationSnapTarget();
    }

    private void Update() {
        if (collectibleItems.Count == 0)
            return;
            
        float hNormPos = scrollRect.horizontalNormalizedPosition;
        
        for (int i = 0; i < collectibleItems.Count; ++i) {
            
            CollectibleItemView2D card = collectibleItems[i];
            
            // Every card other than the target is deselected each frame, and only the target is
            // selected.
            if (card != snapTarget) {
                card.Deselect();
                continue;
            }

            if (snapTarget)
                snapTarget.Select();
        }
        
        // Past 5% overscroll at either end, the nearest card becomes the target, which pulls the
        // view back inside.
        if (hNormPos < -0.05 || (hNormPos > 1.05f))
        {
            CollectibleItemView2D closestCard = FindClosestCard();
            SetSnapTarget(closestCard);
        }
        
        // Velocity is divided by content width: for example, 1500 px/s over 10000 px of content is
        // 0.15, which is under the threshold, so snapping is considered.
        if (needsSnapping && Math.Abs(NormalizedVelocity()) < 0.2)
        {
            CollectibleItemView2D closestCard = FindClosestCard();

            // Only a card within 50 units of the centre is taken; otherwise needsSnapping stays
            // set and the check repeats next frame.
            if (Math.Abs(closestCard.transform.position.x - transform.position.x) < 50f)
            {
                SetSnapTarget(closestCard); 
            }
        }
        if (isSnapping) 
        {
            float distanceToCenter = snapTarget.transform.position.x - transform.position.x;
            // With the offset clamped to ±175, the aimed velocity is at most 175*35 = 6125. A card
            // 100 to the right aims at -3500, and the lerp closes about 0.0625 of the gap per
            // frame at 60 fps.
            distanceToCenter = Mathf.Clamp(distanceToCenter, -175,175);
            scrollRect.velocity = Vector2.Lerp(scrollRect.velocity, - new Vector2(distanceToCenter*35, 0f), Time.deltaTime*3.75f);
        }

        // Limits overscroll to 6% beyond either end, just past the 5% that triggers re-targeting
        // above.
        scrollRect.horizontalNormalizedPosition = Mathf.Clamp(scrollRect.horizontalNormalizedPosition, -0.06f, 1.06f);
    }
    
    private CollectibleItemView2D FindClosestCard() 
    {
        Vector3 middle = transform.position;

        IOrderedEnumerable<CollectibleItemView2D> targetOrder = collectibleItems.OrderBy(c => Math.Abs(c.transform.position.x - middle.x));

        CollectibleItemView2D potentialTarget;

        // When slow, the nearest card wins. When moving, the nearest card still ahead of the
        // centre in the scroll direction wins, so a fling does not snap back to a card already
        // passed; if none is ahead, the nearest card is used.
        if (Math.Abs(scrollRect.velocity.x) < 20)
        {
            potentialTarget = targetOrder.First();
        }
        else
        {
            if (scrollRect.velocity.x < 0)
            {
                potentialTarget = targetOrder.FirstOrDefault(c =>
                                                    c.transform.position.x > middle.x);
            }
            else
            {
                potentialTarget = targetOrder.FirstOrDefault(c =>
                                                    c.transform.position.x < middle.x);
            }

            if (potentialTarget == null)
            {
                potentialTarget = targetOrder.First();
            }
        }
        return potentialTarget;
    }

    public void SelectCard(CollectibleItem item)
    {
        if (item == null)
        {
            return;
        }

        SetSnapTarget(item);
    }

    public void SelectCard(CollectibleItemView2D card)
    {
        if (card == null)
        {
            return;
        }

        SetSnapTarget(card);
    }

    private void SetSnapTarget(CollectibleItem item)
    {
        // Matched by image resource name; with no match the current target is kept.
        CollectibleItemView2D potentialTarget = collectibleItems.
            Find(card => card.Item.GetImageResourceName == item.GetImageResourceName);

        if (potentialTarget != null)
        {
            SetSnapTarget(potentialTarget);
        }
    }

    private void SetSnapTarget(CollectibleItemView2D potentialTarget) 
    {
        snapTarget = potentialTarget;
        isSnapping = true;
        needsSnapping = false;
    }

    private float NormalizedVelocity() 
    {
        return scrollRect.velocity.x/scrollRect.content.sizeDelta.x;
    }

    /// <summary>
    /// Returns the item of the currently focused card, or null if none is focused
    /// </summary>
    public CollectibleItem GetFocusedCollectibleItem()
    {
        return snapTarget != null ? snapTarget.Item : null;
    }

    public void OnEndDrag(PointerEventData data) 
    {
        // Snapping waits until Update sees the velocity drop below the threshold.
        needsSnapping = true;
    }

    public void OnBeginDrag(PointerEventData eventData) 
    {
        // With no target, Update deselects every card until a new target is set.
        snapTarget = null;
        needsSnapping = false;
        isSnapping = false;
    }

    private CollectibleItemView2D FindInitializationSnapTarget()
    {
        CollectibleItemView2D potentialTarget = collectibleItems.First(d => d.Item.GetPrimarySnapTarget);

        // A card name saved under this key overrides the primary target once. The key is cleared
        // only when a matching card is found, so an unmatched name stays stored.
        string arCardName = PlayerPrefs.GetString("most_recent_ar_card_unlocked_name");

        if (!string.IsNullOrEmpty(arCardName))
        {
            CollectibleItemView2D viewItem = collectibleItems.
                Find(item => item.Item.GetImageResourceName == arCardName);

            if (viewItem != null)
            {
                potentialTarget = viewItem;
                PlayerPrefs.SetString("most_recent_ar_card_unlocked_name", string.Empty);
            }
        }

        return potentialTarget;
    }

    public CollectibleItem GetSnapTarget()
    {
        // Throws while no target is set, such as during a drag, whereas GetFocusedCollectibleItem
        // returns null in that case.
        return snapTarget.Item;
    }
}
}
