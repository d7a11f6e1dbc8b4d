/*
 * An animated title and description panel. Start collapses it to zero size and alpha while
 * remembering its layout size. Play grows and fades it back in and types out the title and then
 * the description. Stop shrinks and fades it out, hiding the title at the end. Stop also runs when
 * the transition system reports BeforeFadeOut, and OnEnd stops the panel and raises
 * OnVideoFinished.
 */
using DG.Tweening;
using CYTELIX.SceneTransitions;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoFeed : MonoBehaviour, ITransitionEventListener
{
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text descriptionText;

    public Action OnVideoFinished;

    private CanvasGroup canvasGroup;

    private RectTransform rect;

    private Vector2 defaultSizeDelta;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        rect = GetComponent<RectTransform>();
        // The authored size is saved before collapsing so that PlayVideo can grow back to it.
        defaultSizeDelta = rect.sizeDelta;
        rect.sizeDelta = Vector2.zero;
        canvasGroup.alpha = 0;
        titleText.gameObject.SetActive(false);

    }

    public void Play(string title, string description)
    {
        StartCoroutine(PlayVideo());
        titleText.gameObject.SetActive(true);
        titleText.text = string.Empty;
        descriptionText.text = string.Empty;
        // The title types over 0.3 s after a 0.35 s delay. The description types over 2 s starting
        // at 1.3 s, when the 1.3 s grow tween ends.
        titleText.DOText(title, 0.3f).SetDelay(0.35f);
        descriptionText.DOText(description, 2f).SetDelay(1.3f);
    }

    public void Stop()
    {
        rect.DOSizeDelta(Vector2.zero, 0.5f).SetEase(Ease.InExpo);
        // The fade starts at 0.4 s and ends at 0.5 s, together with the shrink, and then hides the
        // title.
        canvasGroup.DOFade(0f, 0.1f).SetDelay(0.4f).OnComplete(() =>
        {
            titleText.gameObject.SetActive(false);
        });
    }

    private IEnumerator PlayVideo()
    {
        // The fade-in and grow begin at the end of the frame in which Play was called.
        yield return new WaitForEndOfFrame();
        canvasGroup.DOFade(1f, 0.2f);
        rect.DOSizeDelta(defaultSizeDelta, 1.3f).SetEase(Ease.OutExpo);
    }

    public void NotifySceneChangeEvent(SceneChangeEventType type, BaseTransitionPayload transitionPayload)
    {
        if (type == SceneChangeEventType.BeforeFadeOut)
        {
            Stop();
        }
    }

    public void Unload() {}

    private void OnEnd()
    {
        Stop();
        if(OnVideoFinished != null)
        {
            OnVideoFinished();
        }
    }
}
