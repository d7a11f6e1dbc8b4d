// Stand-in for DOTween's Tween and Tweener (DG.Tweening): a tween that runs over the stepped frames, with
// delay, ease, loops, OnStart/OnComplete, and the value it tweens read from a getter when its delay ends.
using System;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal readonly object target;
        internal readonly float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal int creationFrame;

        private bool delayDone;
        private bool started;
        private float elapsedDelay;
        private float elapsed;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        /// <summary>Reads the start value (when the delay ends).</summary>
        protected abstract void TakeStartValue();

        /// <summary>Sets the tweened value for an eased fraction (0 start, 1 end; beyond for Back eases).</summary>
        protected abstract void Apply(float easedFraction);

        /// <summary>One frame of the updater: delay first, then the start value, OnStart and the tween.</summary>
        internal void Advance(float deltaTime)
        {
            if (!delayDone)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                delayDone = true;
            }
            if (!started)
            {
                if (!Startup())
                {
                    return;
                }
                Invoke(onStart);
                if (!active)
                {
                    return;
                }
            }
            elapsed += deltaTime;
            if (loops > 0 && elapsed >= duration * loops)
            {
                Finish();
                return;
            }
            if (duration <= 0f)
            {
                Set(Evaluate(1f));
                return;
            }
            int loop = (int)(elapsed / duration);
            float position = elapsed - loop * duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                position = duration - position;
            }
            Set(Evaluate(position / duration));
        }

        internal void DoComplete()
        {
            if (!active || loops < 0)
            {
                return;
            }
            delayDone = true;
            if (!started && !Startup())
            {
                return;
            }
            Finish();
        }

        internal void DoKill()
        {
            active = false;
            TweenManager.Remove(this);
        }

        private bool Startup()
        {
            started = true;
            return Guard(TakeStartValue);
        }

        // The last loop's end: the end value, or the start value after an even number of yoyo loops.
        private void Finish()
        {
            bool atStart = loopType == LoopType.Yoyo && loops % 2 == 0;
            if (!Set(Evaluate(atStart ? 0f : 1f)))
            {
                return;
            }
            DoKill();
            Invoke(onComplete);
        }

        private bool Set(float easedFraction)
        {
            return Guard(() => Apply(easedFraction));
        }

        // DOTween's safe mode: a tween whose target was destroyed, or whose getter or setter throws, is
        // killed quietly instead of breaking the update of the other tweens.
        private bool Guard(Action action)
        {
            if (target is Object unityTarget && unityTarget == null)
            {
                DoKill();
                return false;
            }
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                DoKill();
                Debug.LogWarning("DOTween: a tween's target or getter/setter failed and the tween was killed: " + e);
                return false;
            }
        }

        private static void Invoke(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        private float Evaluate(float t)
        {
            if (easeCurve != null)
            {
                return easeCurve.Evaluate(t);
            }
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InBack:
                    return t * t * ((back + 1f) * t - back);
                case Ease.OutBack:
                    float u = t - 1f;
                    return u * u * ((back + 1f) * u + back) + 1f;
                // Every ease not listed above takes this OutQuad curve in this stub, including
                // OutQuad itself and others such as InSine, InQuad, OutBounce or InElastic, unlike
                // DOTween, which gives each ease its own formula.
                default:
                    return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(object target, float duration) : base(target, duration)
        {
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T value);

    /// <summary>A tween of one value between its start (read when the delay ends) and its end value.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> interpolate;
        private readonly Func<T, T, T> adjustEnd;
        private T startValue;
        private T endValue;

        internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> interpolate, Func<T, T, T> adjustEnd = null) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.interpolate = interpolate;
            this.adjustEnd = adjustEnd;
            TweenManager.Add(this);
        }

        protected override void TakeStartValue()
        {
            startValue = getter();
            if (adjustEnd != null)
            {
                endValue = adjustEnd(startValue, endValue);
            }
        }

        protected override void Apply(float easedFraction)
        {
            setter(interpolate(startValue, endValue, easedFraction));
        }
    }
}
