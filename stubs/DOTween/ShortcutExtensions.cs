// Stand-in for DOTween's shortcuts on engine types (DG.Tweening): Transform, Material and AudioSource tweens,
// and DOKill, which kills the tweens whose target is that object (completing them first when asked).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                endValue, duration, Interpolate.Vec3);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.localPosition, v => target.localPosition = v,
                endValue, duration, Interpolate.Vec3);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(target, () => target.position, v => target.position = v,
                endValue, duration, Interpolate.Vec3);
        }

        /// <summary>Turns to the euler angles the short way round each axis (RotateMode.Fast).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new TweenerCore<Vector3>(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v),
                endValue, duration, Interpolate.Vec3,
                (start, end) => new Vector3(start.x + ShortestTurn(start.x, end.x), start.y + ShortestTurn(start.y, end.y),
                    start.z + ShortestTurn(start.z, end.z)));
        }

        /// <summary>
        /// Scales out towards start + punch and back in a decaying oscillation (vibrato swings a second,
        /// elasticity the share of the swings past the start), ending at the start scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Math.Max(2, (int)(vibrato * duration));
            elasticity = Math.Max(0f, Math.Min(1f, elasticity));
            return new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                punch, duration, (start, p, t) =>
                {
                    float swing = (float)Math.Sin(t * swings * Math.PI) * (1f - t);
                    if (swing < 0f)
                    {
                        swing *= elasticity;
                    }
                    return new Vector3(start.x + p.x * swing, start.y + p.y * swing, start.z + p.z * swing);
                }).SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return new TweenerCore<Color>(target, () => target.GetColor(property), c => target.SetColor(property, c),
                endValue, duration, Interpolate.Rgba);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return new TweenerCore<float>(target, () => target.GetFloat(property), f => target.SetFloat(property, f),
                endValue, duration, Interpolate.Float);
        }

        /// <summary>Kills this component's tweens, completing them first when asked; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillTarget(target, complete);
        }

        /// <summary>Kills this material's tweens without callbacks; returns how many.</summary>
        public static int DOKill(this Material target)
        {
            return TweenManager.KillTarget(target);
        }

        // The signed turn from one angle to another within (-180, 180].
        private static float ShortestTurn(float from, float to)
        {
            float turn = (to - from) % 360f;
            if (turn > 180f)
            {
                turn -= 360f;
            }
            else if (turn <= -180f)
            {
                turn += 360f;
            }
            return turn;
        }
    }

    public static class DOTweenModuleAudio
    {
        /// <summary>Tweens the volume (clamped to 0..1).</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.volume, v => target.volume = v,
                Math.Max(0f, Math.Min(1f, endValue)), duration, Interpolate.Float);
        }
    }
}
