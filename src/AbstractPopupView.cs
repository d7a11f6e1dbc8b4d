/*
 * Pops the content in with a scale tween when shown, and shrinks it away before deactivating the
 * object when hidden; subclasses raise the two public signals from their buttons.
 */
using DG.Tweening;
using UnityEngine;

public abstract class AbstractPopupView : MonoBehaviour
{
    [SerializeField]
    private GameObject content;

    public System.Action BackButtonClickedSignal;
    public System.Action ContinueButtonClickedSignal;

    public void Show()
    {
        gameObject.SetActive(true);

        // Kills a pending hide, whose completion would deactivate the popup again.
        content.transform.DOKill();
        content.transform.localScale = Vector3.zero;
        content.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo);
    }

    public void Hide()
    {
        content.transform.DOScale(0f, 0.01f).OnComplete(() => { gameObject.SetActive(false); });
    }
}
