/*
 * Plays a sound when the GazeListener on this object signals taking focus, gaze out or recursive
 * gaze out. Start subscribes one handler per signal and records the AudioSource's starting volume.
 * Each handler stops running coroutines and starts PlayAudioClip with its own clip. PlayAudioClip
 * fades out whatever is playing, then plays the new clip at the recorded volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// <see cref="GazeListener"/>的辅助组件，负责播放注视进入、离开的音效。
/// </summary>
[RequireComponent(
    typeof(GazeListener),
    typeof(AudioSource)
    )]
public class GazeAudioListener : MonoBehaviour
{
    [SerializeField]
    AudioClip onTakeFocusClip;
    [SerializeField]
    AudioClip onGazeOutClip;
    [SerializeField]
    AudioClip onGazeOutRecursiveClip;
    [SerializeField]
    float fadeOutDuration = 0.2f;
    /// <summary>
    /// Gates only new playback: when false, PlayAudioClip still fades and stops the current sound
    /// but starts nothing.
    /// </summary>
    public bool Enabled = true;

    GazeListener listener;
    AudioSource audioSource;
    /// <summary>
    /// Restored before every play because the fade drives the source volume to 0.
    /// </summary>
    float audioIdentityVolume;

    Tween audioTween;

    void Start()
    {
        listener = GetComponent<GazeListener>();
        listener.TakeFocusSignal.AddListener(OnTakeFocus);
        listener.GazeOutSignal.AddListener(OnGazeOut);
        listener.GazeOutRecursiveSignal.AddListener(OnGazeOutRecursive);
        audioSource = GetComponentInChildren<AudioSource>();
        audioIdentityVolume = audioSource.volume;
        // Falls back to the clip already set on the AudioSource only when no take-focus clip is
        // assigned.
        if (onTakeFocusClip == null && audioSource.clip != null)
        {
            onTakeFocusClip = audioSource.clip;
        }
    }

    void OnTakeFocus()
    {
        StopAllCoroutines();
        StartCoroutine(PlayAudioClip(onTakeFocusClip));
    }

    void OnGazeOut()
    {
        StopAllCoroutines();
        StartCoroutine(PlayAudioClip(onGazeOutClip));
    }

    void OnGazeOutRecursive()
    {
        StopAllCoroutines();
        StartCoroutine(PlayAudioClip(onGazeOutRecursiveClip));
    }

    IEnumerator PlayAudioClip(AudioClip clip)
    {
        // The callers stop an earlier call still fading, so only the newest clip plays. Kills any
        // running fade so it cannot lower the volume of the new clip.
        if (audioTween != null)
        {
            audioTween.Kill();
            audioTween = null;
        }
        if (audioSource.isPlaying)
        {
            audioTween = audioSource.DOFade(0, fadeOutDuration);
            yield return new WaitForSeconds(fadeOutDuration);
            // Waits one more frame after the fade time before checking whether the source is still
            // playing.
            yield return null;
        }
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
        if (Enabled)
        {
            audioSource.clip = clip;
            audioSource.volume = audioIdentityVolume;
            audioSource.Play();
        }
    }
}
