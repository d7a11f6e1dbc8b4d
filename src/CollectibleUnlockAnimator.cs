/*
 * Plays a one-shot UI animation of a collectible being unlocked, then reports completion through
 * OnCollectibleUnlockingDone. The object starts inactive. PlayAnimation activates it and runs a
 * timed sequence of DOTween tweens and sounds, which ends by deactivating it again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Utils;

[RequireComponent(typeof(Button))]
public class CollectibleUnlockAnimator : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup overallCanvas;

    [SerializeField]
    private Image collectibleImage;

    [SerializeField]
    private Image lockImage;

    [SerializeField]
    private Transform transformToAnimate;

    [SerializeField]
    private CanvasGroup lockedCanvas;

    [SerializeField]
    private Sprite lockSprite;

    [SerializeField]
    private Flash flash;

    [SerializeField]
    private AudioSource unlockAudioSource;

    [SerializeField]
    private AudioSource turnAwayAudioSource;

    public Action OnCollectibleUnlockingDone;

    public void PlayAnimation()
    {
        // Activated first because Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(true);

        StartCoroutine(StartAnimation());
    }

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator StartAnimation()
    {
        // Resets the lock, canvas and rotation state left by a previous run so that each play
        // starts the same way.
        lockImage.sprite = lockSprite;
        lockedCanvas.alpha = 1;
        lockImage.transform.localScale = Vector3.one;
        transformToAnimate.rotation = Quaternion.identity;
        lockImage.DOFade(1, 0f);
        lockImage.transform.rotation = Quaternion.identity;
        overallCanvas.alpha = 0;
        overallCanvas.DOFade(1, 0.2f);

        // Captured before zeroing so it can be restored when the animation ends, since otherwise
        // the next run would read a zero scale.
        Vector3 endScale = transformToAnimate.localScale;
        transformToAnimate.localScale = Vector3.zero;

        transformToAnimate.DOScale(endScale, 0.7f).SetEase(Ease.OutBack);
        transformToAnimate.DORotate(new Vector3(0, 0, 12), 0.4f, RotateMode.Fast);

        // Timeline from the start: unlock sound at 0.5 s, then flash and instant lock removal at
        // 0.8 s, then turn-away sound at 1.5 s.
        yield return new WaitForSeconds(0.5f);

        unlockAudioSource.Play();

        yield return new WaitForSeconds(0.3f);

        flash.DoFlash();

        lockImage.DOFade(0, 0);
        lockedCanvas.DOFade(0, 0);

        yield return new WaitForSeconds(0.7f);

        turnAwayAudioSource.Play();

        // The fade begins 0.3 s in and ends together with the 0.6 s shrink.
        overallCanvas.DOFade(0, 0.3f).SetDelay(0.3f);
        transformToAnimate.DOScale(0, 0.6f).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
            transformToAnimate.localScale = endScale;

            this.OnCollectibleUnlockingDone();
        });
    }
}
