/*
 * Animates a targeting reticle made of the object's child borders plus a centre icon. Awake
 * records each child's local position as its home. MoveOut slides a border off-screen along the
 * direction from the centre to that home and fades it out, while MoveIn returns it and fades it to
 * 0.75 alpha. A scene transition's AfterFadeIn event runs the FadeIn intro, and the tracking
 * callbacks send the borders out when a target is found and back when it is lost.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CYTELIX.SceneTransitions;
using UnityEngine.UI;

public class ARTarget : MonoBehaviour, ITransitionEventListener
{
    [SerializeField] private float displayTargetDelay;
    [SerializeField] private AnimationCurve animationCurve;
    
    [SerializeField] private RectTransform icon;

    private List<RectTransform> borders = new List<RectTransform>();
    private Dictionary<RectTransform, Vector3> originalPositions = new Dictionary<RectTransform, Vector3>();

    /// <summary>
    /// Set once the intro finishes or a target is found; until then OnTargetLost does nothing.
    /// </summary>
    private bool initialised;
    private Tweener wobbleTween;

    void Awake()
    {
        foreach (RectTransform border in transform)
        {
            borders.Add(border);

            originalPositions.Add(border, border.localPosition);
        }

        QuickHide();
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
    {
        if (type == SceneChangeEventType.AfterFadeIn)
        {
            StartCoroutine(FadeIn());
        }
    }

    public void QuickHide()
    {
        borders.ForEach(n => n.gameObject.SetActive(false));

        icon.gameObject.SetActive(false);
    }

    public void QuickShow()
    {
        borders.ForEach(n => n.gameObject.SetActive(true));

        icon.gameObject.SetActive(true);
    }
    
	public void TransitionOut()
    {
        icon.gameObject.SetActive(false);

        borders.ForEach(n => MoveOut(n, 0.7f));
    }

    private IEnumerator FadeIn()
    {
        // Parks the borders off-screen first; with a delay of 2 they leave over 1 s, then return
        // after the full 2 s.
        borders.ForEach(n => MoveOut(n, displayTargetDelay / 2.0f));

        yield return new WaitForSeconds(displayTargetDelay);

        borders.ForEach(n => n.gameObject.SetActive(true));

        icon.gameObject.SetActive(true);

        borders.ForEach(n => MoveIn(n, 0.7f));

        initialised = true;
    }

    public void OnTargetFound()
    {
        if (icon == null)
        {
            return;
        }

        if (!initialised)
        {
            borders.ForEach(n => n.gameObject.SetActive(true));

            borders.ForEach(n => n.DOKill());

            // Stops the intro coroutine so it cannot bring the borders back in after a target is
            // found.
            StopAllCoroutines();

            initialised = true;
        }

        icon.gameObject.SetActive(false);

        borders.ForEach(n => MoveOut(n, 0.7f));
    }

    public void OnTargetLost()
    {
        if (icon == null)
        {
            return;
        }

        if (!initialised)
        {
            return;
        }

        ToggleWobble(false);

        icon.gameObject.SetActive(true);

        borders.ForEach(n => MoveIn(n, 0.7f));
    }

    private void MoveIn(RectTransform n, float duration)
    {
        n.DOKill();

        n.DOLocalMove(originalPositions[n], duration).SetEase(animationCurve);
        
        Image image = n.GetComponent<Image>();

        image.DOKill();

        // Alpha settles in a third of the move, about 0.23 s for a duration of 0.7.
        image.DOFade(0.75f, duration / 3.0f);
    }

    private void MoveOut(RectTransform n, float duration)
    {
        n.DOKill();

        // A home of (0, 200) becomes (0, Screen.width); a border at the centre has no direction
        // and stays put.
        n.DOLocalMove(originalPositions[n].normalized * Screen.width, duration);
        
        Image image = n.GetComponent<Image>();

        image.DOKill();

        image.DOFade(0, duration / 3.0f);
    }

    public void ToggleWobble(bool doWobble)
    {
        // Killing the old tween first keeps loops from stacking.
        if (wobbleTween != null)
        {
            wobbleTween.Kill();
        }

        if (doWobble)
        {
            wobbleTween = transform.DOScale(0.9f, 0.11f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }
}
