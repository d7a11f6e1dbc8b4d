/*
 * Plays feedback sounds for a node. The gaze-fill sound starts when gaze takes focus and stops
 * when it leaves. The click sound plays when gaze completes or when a press on the collider is
 * released. Both clips share one source, so each new sound cuts off the last.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource), typeof(GazeListener))]
public class NavigationNodeAudio : MonoBehaviour
{
	[SerializeField]
	private AudioClip soundClick;
	[SerializeField]
	private AudioClip soundGazeFill;

	private AudioSource source;

	private void Start()
	{
		source = GetComponentInChildren<AudioSource>();
		GazeListener gazeListener = GetComponent<GazeListener>();
		gazeListener.TakeFocusSignal.AddListener(PlayClipGaze);
		gazeListener.GazeOutSignal.AddListener(StopClip);
		gazeListener.GazeCompleteSignal.AddListener(PlayClipClick);
	}

	private void OnMouseUp()
	{
		PlayClipClick();
	}

	private void PlayClipGaze()
	{
		source.clip = soundGazeFill;
		source.Play();
	}

	private void PlayClipClick()
	{
		source.clip = soundClick;
		source.Play();
	}

	private void StopClip()
	{
		if (source.isPlaying)
		{
			source.Stop();
		}
	}

}
