// Stand-in for Unity's legacy Animation (UnityEngine.Animation): named clip states whose time runs at their speed; nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> states = new List<AnimationState>();

        /// <summary>True while any state is playing.</summary>
        public bool isPlaying
        {
            get { return states.Any(s => s.enabled); }
        }

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string name]
        {
            get { return name == null ? null : states.FirstOrDefault(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState(clip, newName));
        }

        public int GetClipCount()
        {
            return states.Count;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>Plays the state at full weight from where it is, stopping the others in its layer (or all).</summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in Others(state, mode))
            {
                other.Stop();
            }
            state.enabled = true;
            state.FadeTo(1f, 0f, false);
            return true;
        }

        /// <summary>Fades the state in and the others in its layer (or all) out over fadeLength, stopping them at weight 0.</summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                return;
            }
            foreach (AnimationState other in Others(state, mode).Where(s => s.enabled))
            {
                other.FadeTo(0f, fadeLength, true);
            }
            if (!state.enabled)
            {
                state.weight = 0f;
                state.enabled = true;
            }
            state.FadeTo(1f, fadeLength, false);
        }

        /// <summary>Fades the state's weight to targetWeight over fadeLength, playing it; the others are left alone.</summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                return;
            }
            if (!state.enabled)
            {
                state.weight = 0f;
                state.enabled = true;
            }
            state.FadeTo(targetWeight, fadeLength, false);
        }

        public void Rewind(string animation)
        {
            AnimationState state = Find(animation);
            if (state != null)
            {
                state.time = 0f;
            }
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            states.ForEach(s => s.Stop());
        }

        public IEnumerator GetEnumerator()
        {
            return states.ToList().GetEnumerator();
        }

        private AnimationState Find(string name)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
            }
            return state;
        }

        private IEnumerable<AnimationState> Others(AnimationState state, PlayMode mode)
        {
            return states.Where(s => s != state && (mode == PlayMode.StopAll || s.layer == state.layer)).ToList();
        }

        /// <summary>
        /// Only each state's time and weight move here. Unlike Unity, the component has no default
        /// clip, so nothing starts playing on its own the way Unity's playAutomatically would.
        /// </summary>
        private void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState state in states.ToList())
            {
                state.Advance(dt);
            }
        }
    }

    public sealed class AnimationState
    {
        private float targetWeight = 1f;
        private float fadeSpeed;
        private bool stopWhenFaded;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        public AnimationClip clip { get; }

        public string name { get; set; }

        /// <summary>True while playing.</summary>
        public bool enabled { get; set; }

        public float speed { get; set; } = 1f;

        /// <summary>Seconds since the start of the clip.</summary>
        public float time { get; set; }

        public float weight { get; set; }

        public WrapMode wrapMode { get; set; }

        public AnimationBlendMode blendMode { get; set; }

        public int layer { get; set; }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        internal void FadeTo(float target, float fadeLength, bool stop)
        {
            targetWeight = target;
            stopWhenFaded = stop;
            if (fadeLength <= 0f)
            {
                weight = target;
                fadeSpeed = 0f;
                if (stop && target <= 0f)
                {
                    Stop();
                }
                return;
            }
            fadeSpeed = Mathf.Abs(target - weight) / fadeLength;
        }

        internal void Stop()
        {
            enabled = false;
            time = 0f;
            fadeSpeed = 0f;
            stopWhenFaded = false;
        }

        // Non-looping clips (Once, Clamp, Default) stop and rewind when their time runs past the end (or start,
        // at negative speed); Loop, PingPong and ClampForever keep playing.
        internal void Advance(float dt)
        {
            if (!enabled)
            {
                return;
            }
            if (fadeSpeed > 0f)
            {
                weight = Mathf.MoveTowards(weight, targetWeight, fadeSpeed * dt);
                if (weight == targetWeight)
                {
                    fadeSpeed = 0f;
                    if (stopWhenFaded && weight <= 0f)
                    {
                        Stop();
                        return;
                    }
                }
            }
            time += dt * speed;
            bool keepsPlaying = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
            if (!keepsPlaying && (speed >= 0f ? time >= length : time <= 0f))
            {
                Stop();
            }
        }
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }
}
