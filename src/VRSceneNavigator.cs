/*
 * The gaze-driven counterpart of the UI navigator: a completed gaze on the navigator button
 * toggles the item list. Items are stacked 1 unit apart vertically and slide in from 0.25 units to
 * the right while growing from zero scale. They slide back and hide in reverse order. If no
 * category has an unlocked AR card, the listener is disabled and the button is dimmed. While the
 * list is open, Update counts time during which neither the button nor any item is gazed at, and
 * it closes the list after 2 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class VRSceneNavigator: BaseSceneNavigator
{
    [SerializeField]
    private GazeListener navigatorListener;
    [SerializeField]
    private Renderer navigatorButton;

    private bool isOpened = false;

    #region Gaze System Fields
    private float unFocusTime = 0;
    private float collapseAfterSeconds = 2f;
    #endregion

    protected override void Initialize(bool unlocked)
    {
        // Returning here skips listener registration and texture setup, so the list cannot be
        // opened.
        if (sceneNavigationItemPrefab == null)
        {
            Debug.LogWarning("Navigation button prefab not set, unable to conitnue without it");
            return;
        }

        if (navigatorButton == null)
        {
            Debug.LogWarning("navigation button not set, unable to switch textures while opening/closing");
        }

        navigatorListener.GazeCompleteSignal.AddListener(OnGazeCompleted);
        // The signal listener is registered either way; whether the component runs follows the
        // unlocked flag.
        navigatorListener.enabled = unlocked;

        if (navigatorButton != null)
        {
            navigatorButton.material.mainTexture = isOpened ? openedTexture : closedTexture;
            // Alpha is set only inside this check because SetAlpha reads navigatorButton directly.
            SetAlpha(unlocked ? 1f : 0.15f);
        }
    }

    private void SetAlpha(float value)
    {
        var childRenderers = navigatorButton.gameObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < childRenderers.Length; i++)
        {
            if (childRenderers[i].material != null)
            {
                childRenderers[i].material.SetFloat("_Alpha", value);
            }
        }
    }

    protected override void Cleanup()
    {
        navigatorListener.GazeCompleteSignal.RemoveListener(OnGazeCompleted);
    }

    protected override void PositionItem(BaseSceneNavigationItem item, int index)
    {
        item.transform.localScale = Vector3.one;
        // Index 0 sits at y = 0.2 and index 2 at y = 2.2, with scale reset to one first.
        item.transform.localPosition = new Vector3(0, 0.2f + (1f * index), 0);
    }

    private void OnGazeCompleted()
    {
        // Reset so that a newly opened list gets the full 2-second idle window.
        unFocusTime = 0;
        isOpened = !isOpened;
        HandleNavigationItems();

        if (navigatorButton != null)
        {
            navigatorButton.material.mainTexture = isOpened ? openedTexture : closedTexture;
        }
    }


    private void HandleNavigationItems()
    {
        if (isOpened)
        {
            for (int i = 0; i < navigationItems.Count; i++)
            {
                var iNavigationItem = (VRSceneNavigationItem)navigationItems[i];
                iNavigationItem.gameObject.SetActive(true);
                var pos = iNavigationItem.transform.localPosition;
                var scale = iNavigationItem.transform.localScale;
                iNavigationItem.transform.localScale = Vector3.zero;
                // Each item starts 0.25 units to the right at zero scale and moves into its saved
                // place.
                iNavigationItem.transform.localPosition = iNavigationItem.transform.localPosition + new Vector3(0.25f, 0f, 0f);
                iNavigationItem.transform.DOLocalMove(pos, 0.3f).SetDelay(0.15f*i);
                iNavigationItem.transform.DOScale(scale, 0.3f).SetDelay(0.15f*i);
            }
        }
        else
        {
            for (int i = 0; i < navigationItems.Count; i++)
            {
               var iNavigationItem = (VRSceneNavigationItem)navigationItems[i];
               var temPos = iNavigationItem.transform.localPosition;
               var tempScale = iNavigationItem.transform.localScale;
               // Reverse-order delays: with 4 items, i = 3 waits 0.15 s and i = 0 waits 0.6 s. The
               // callbacks restore the saved position and scale after hiding.
               iNavigationItem.transform.DOLocalMove(temPos + new Vector3(0.25f, 0f, 0f), 0.3f).SetDelay(0.15f * (navigationItems.Count - i)).OnComplete(()=>
               {
                   iNavigationItem.transform.localPosition = temPos;
                   iNavigationItem.gameObject.SetActive(false);
               });
               iNavigationItem.transform.DOScale(Vector3.zero, 0.3f).SetDelay(0.15f * (navigationItems.Count - i)).OnComplete(() =>
               {
                   iNavigationItem.transform.localScale = tempScale;
               });
            }
        }
    }

    private void Update()
    {
        if (!isOpened) return;

        // Gazing at the button or at any item counts as focus and keeps the list open.
        bool isFocusing = navigatorListener.IsFocusing;
        foreach (VRSceneNavigationItem iNavigationItem in navigationItems)
        {
            if (iNavigationItem.IsBeingFocused) 
            {
                isFocusing = true;
                break;
            }
        }
        
        if (isFocusing)
        {
            unFocusTime = 0f;
        }
        else
        {
            unFocusTime += Time.deltaTime;
        }

        if (unFocusTime >= collapseAfterSeconds)
        {
            // The list is open here, so this toggles it closed.
            OnGazeCompleted();
        }
    }
}
