/*
 * A UI button opens and closes the list of navigation items and swaps its own texture to match.
 * Opening staggers items in from 100 units below and from zero scale. Closing reverses them in the
 * opposite order, hides them, and then restores their position and scale so the next opening
 * starts from the same layout. While the list is open, Update closes it after 3 seconds by
 * toggling again.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class UISceneNavigator : BaseSceneNavigator
{
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private Button button;

    private bool isOpened = false;
    private float openedTime;
    private const float collapseAfterTime = 3f;

    /// <summary>
    /// The listener is added whatever the unlocked flag says; this class does not use the flag.
    /// </summary>
    protected override void Initialize(bool unlocked)
    {
        base.Initialize(unlocked);

        button.onClick.AddListener(OnButtonClicked);
        if (image != null)
        {
            image.texture = isOpened ? openedTexture : closedTexture;
        }
    }

    protected override void Cleanup()
    {
        base.Cleanup();
        button.onClick.RemoveListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        isOpened = !isOpened;
        if (image != null)
        {
            image.texture = isOpened ? openedTexture : closedTexture;
        }
        // Resetting the timer on every toggle gives a newly opened list the full 3 seconds.
        openedTime = 0;
        HandleNavigationItems();
    }

    private void HandleNavigationItems()
    {
        if (isOpened)
        {
            for (int i = 0; i < navigationItems.Count; i++)
            {
                var iNavigationItem = (UISceneNavigationItem)navigationItems[i];
                // Completing a close still running restores the resting layout before it is read.
                iNavigationItem.transform.DOKill(true);
                iNavigationItem.gameObject.SetActive(true);
                var pos = iNavigationItem.transform.localPosition;
                var scale = iNavigationItem.transform.localScale;
                iNavigationItem.transform.localScale = Vector3.zero;
                iNavigationItem.transform.localPosition = iNavigationItem.transform.localPosition - new Vector3(0f, 100f, 0f);
                // Item i starts 0.15 × i seconds late; for example, i = 2 starts after 0.3 s and
                // settles at 0.6 s.
                iNavigationItem.transform.DOLocalMove(pos, 0.3f).SetDelay(0.15f * i);
                iNavigationItem.transform.DOScale(scale, 0.3f).SetDelay(0.15f * i);
            }
        }
        else
        {
            for (int i = 0; i < navigationItems.Count; i++)
            {
                var iNavigationItem = (UISceneNavigationItem)navigationItems[i];
                // Completing an open still running puts the item at rest before it is read.
                iNavigationItem.transform.DOKill(true);
                var temPos = iNavigationItem.transform.localPosition;
                var tempScale = iNavigationItem.transform.localScale;
                // The delay is 0.15 × (Count − i), so the last item leaves first: with 3 items, i
                // = 2 waits 0.15 s and i = 0 waits 0.45 s. The callbacks put back the saved
                // position and scale after hiding.
                iNavigationItem.transform.DOLocalMove(temPos - new Vector3(0f, 100f, 0f), 0.3f).SetDelay(0.15f * (navigationItems.Count - i)).OnComplete(() =>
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

    protected override void PositionItem(BaseSceneNavigationItem item, int index)
    {
        // Stacks items 100 units apart upward; index 2 sits at y = 200.
        item.transform.localPosition = new Vector3(0, 100 * index);
    }

    private void Update()
    {
        if (!isOpened) return;
        openedTime += Time.deltaTime;

        // Only an open list gets here, so this toggle always closes it.
        if (openedTime >= collapseAfterTime)
        {
            OnButtonClicked();
        }
    }
}
