// Stand-in for DOTween's static API (DG.Tweening): DOTween.To and DOTween.Kill, and the tween list that the
// hidden "[DOTween]" updater object (DontDestroyOnLoad) advances by Time.deltaTime once per frame.
using System.Collections.Generic;
using DG.Tweening.Core;
using StandIn;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(null, getter, setter, endValue, duration, Interpolate.Float);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(null, getter, setter, endValue, duration, Interpolate.Vec3);
        }

        /// <summary>Kills every tween of the target without calling their callbacks; returns how many.</summary>
        public static int Kill(object targetOrId)
        {
            // Matches only tweens whose target is this object by reference, unlike DOTween, whose
            // Kill also matches tweens whose id was set to it with SetId.
            return TweenManager.KillTarget(targetOrId);
        }
    }
}

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent updater;

        static TweenManager()
        {
            Engine.Resetting += () =>
            {
                tweens.Clear();
                updater = null;
            };
        }

        internal static void Add(Tween tween)
        {
            tween.creationFrame = Time.frameCount;
            tweens.Add(tween);
            if (updater == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenComponent>();
            }
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        internal static int KillTarget(object target, bool complete = false)
        {
            int killed = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && ReferenceEquals(tween.target, target))
                {
                    if (complete)
                    {
                        tween.DoComplete();
                    }
                    tween.DoKill();
                    killed++;
                }
            }
            return killed;
        }

        /// <summary>Advances the tweens made before this frame; tweens made during it wait for the next one.</summary>
        internal static void Update(float deltaTime)
        {
            int frame = Time.frameCount;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && tween.creationFrame != frame)
                {
                    tween.Advance(deltaTime);
                }
            }
        }
    }

    /// <summary>The updater on the "[DOTween]" object.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            // Advances every tween by scaled Time.deltaTime in Update, unlike DOTween, which can
            // also run tweens on unscaled time or in LateUpdate or FixedUpdate.
            TweenManager.Update(Time.deltaTime);
        }
    }

    internal static class Interpolate
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Vec2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        }

        internal static Vector3 Vec3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        }

        internal static Color Rgba(Color a, Color b, float t)
        {
            return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));
        }
    }
}
