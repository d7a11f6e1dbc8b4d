// Stand-in for Unity's AudioSource (UnityEngine.AudioSource): silent playback timed on Time.time, so isPlaying behaves as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip clipValue;
        private float volumeValue = 1f;
        private float pitchValue = 1f;
        private bool loopValue;
        private bool playOnAwakeValue = true;
        private float spatialBlendValue;
        private float minDistanceValue = 1f;
        private float maxDistanceValue = 500f;
        private float dopplerLevelValue = 1f;
        private AudioRolloffMode rolloffModeValue = AudioRolloffMode.Logarithmic;
        [NonSerialized] private bool playing;
        [NonSerialized] private float startTime;
        [NonSerialized] private List<float> oneShotEnds;

        /// <summary>Changing the clip stops the source until the next Play.</summary>
        public AudioClip clip
        {
            get { return clipValue; }
            set
            {
                if (value != clipValue)
                {
                    playing = false;
                }
                clipValue = value;
            }
        }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return loopValue; }
            set { loopValue = value; }
        }

        public float spatialBlend
        {
            get { return spatialBlendValue; }
            set { spatialBlendValue = Mathf.Clamp01(value); }
        }

        public float minDistance
        {
            get { return minDistanceValue; }
            set { minDistanceValue = value; }
        }

        public float maxDistance
        {
            get { return maxDistanceValue; }
            set { maxDistanceValue = value; }
        }

        public float dopplerLevel
        {
            get { return dopplerLevelValue; }
            set { dopplerLevelValue = value; }
        }

        public AudioRolloffMode rolloffMode
        {
            get { return rolloffModeValue; }
            set { rolloffModeValue = value; }
        }

        /// <summary>True from Play (or PlayDelayed) until the clip has run out, while looping, or while a one-shot sounds.</summary>
        public bool isPlaying
        {
            get
            {
                float now = Time.time;
                if (oneShotEnds != null)
                {
                    oneShotEnds.RemoveAll(end => end <= now);
                    if (oneShotEnds.Count > 0)
                    {
                        return true;
                    }
                }
                if (!playing || clipValue == null)
                {
                    return false;
                }
                if (!loopValue && now >= startTime + Duration(clipValue))
                {
                    playing = false;
                }
                return playing;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            if (clipValue == null || !CanPlay())
            {
                return;
            }
            playing = true;
            startTime = Time.time + delay;
        }

        /// <summary>
        /// volumeScale is ignored here, whereas Unity scales the one-shot's loudness by it. It
        /// never changes how long the one-shot counts toward isPlaying.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay())
            {
                return;
            }
            if (oneShotEnds == null)
            {
                oneShotEnds = new List<float>();
            }
            oneShotEnds.Add(Time.time + Duration(clip));
        }

        /// <summary>Stops the clip and every one-shot.</summary>
        public void Stop()
        {
            playing = false;
            if (oneShotEnds != null)
            {
                oneShotEnds.Clear();
            }
        }

        private bool CanPlay()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
            }
            return isActiveAndEnabled;
        }

        private float Duration(AudioClip audioClip)
        {
            return pitchValue != 0f ? audioClip.length / Mathf.Abs(pitchValue) : float.PositiveInfinity;
        }

        private void OnEnable()
        {
            if (playOnAwakeValue)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }
}
