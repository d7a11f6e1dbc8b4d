// Stand-in for DOTween's chain settings and controls (DG.Tweening): SetEase, SetDelay, SetLoops, OnStart,
// OnComplete, and Kill, Complete, IsPlaying.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
                t.easeCurve = null;
            }
            return t;
        }

        /// <summary>Eases by the curve over normalized time (0 to 1).</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null)
            {
                t.easeCurve = animCurve;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
            {
                t.delay = delay;
            }
            return t;
        }

        /// <summary>-1 loops endlessly; Yoyo plays every other loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>Called once, when the delay is over and the tween takes its start value.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onStart = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, without callbacks.</summary>
        public static void Kill(this Tween t)
        {
            if (t != null && t.active)
            {
                t.DoKill();
            }
        }

        /// <summary>Jumps to the end value and calls OnComplete now (endless loops are left running).</summary>
        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                t.DoComplete();
            }
        }

        /// <summary>True until the tween completes or is killed (also while its delay runs).</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active;
        }
    }
}
