using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one card's image. In the AR card timeline the selected card grows to full size and the
/// others shrink.
/// </summary>
public class CollectibleItemView2D : MonoBehaviour
{
    [SerializeField]
    private RawImage image;
    [SerializeField]
    private float deselectedScale = 0.8f;
    [SerializeField]
    private float scaleTime = 0.25f;

    private CollectibleItem item;
    /// <summary>
    /// Null until the first Select or Deselect. ARCardScrollSnap calls them every frame, so a
    /// tween only starts when the state changes.
    /// </summary>
    private bool? selected;

    public CollectibleItem Item
    {
        get
        {
            return item;
        }
        set
        {
            item = value;
            image.texture = item != null ? item.GetImage : null;
        }
    }

    public void Select()
    {
        if (selected == true)
        {
            return;
        }
        selected = true;

        transform.DOKill();
        transform.DOScale(Vector3.one, scaleTime).SetEase(Ease.OutQuad);
    }

    public void Deselect(bool instant = false)
    {
        if (selected == false && !instant)
        {
            return;
        }
        selected = false;

        transform.DOKill();
        if (instant)
        {
            transform.localScale = Vector3.one * deselectedScale;
        }
        else
        {
            transform.DOScale(Vector3.one * deselectedScale, scaleTime).SetEase(Ease.OutQuad);
        }
    }
}
