// Stand-in for DOTween's UI shortcuts (DG.Tweening): fades of CanvasGroup, Image and RawImage, typing a
// Text, RectTransform size and ScrollRect position tweens.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.alpha, a => target.alpha = a,
                endValue, duration, Interpolate.Float);
        }

        /// <summary>Tweens the alpha of the colour only.</summary>
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return FadeGraphic(target, endValue, duration);
        }

        /// <summary>Tweens the alpha of the colour only.</summary>
        public static Tweener DOFade(this RawImage target, float endValue, float duration)
        {
            return FadeGraphic(target, endValue, duration);
        }

        /// <summary>Types the text in: the new text replaces the old one character by character.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            // Unlike DOTween's DOText, this stub has no rich-text or scramble options, so tags are
            // typed as plain characters.
            return new TweenerCore<string>(target, () => target.text ?? "", s => target.text = s,
                endValue ?? "", duration, Type);
        }

        /// <summary>
        /// Unlike DOTween's DOSizeDelta, this stub has no snapping flag, so values are never
        /// rounded to whole numbers.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2>(target, () => target.sizeDelta, v => target.sizeDelta = v,
                endValue, duration, Interpolate.Vec2);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.horizontalNormalizedPosition,
                v => target.horizontalNormalizedPosition = v, endValue, duration, Interpolate.Float);
        }

        private static Tweener FadeGraphic(Graphic target, float endValue, float duration)
        {
            return new TweenerCore<float>(target, () => target.color.a, a =>
            {
                Color color = target.color;
                color.a = a;
                target.color = color;
            }, endValue, duration, Interpolate.Float);
        }

        private static string Type(string from, string to, float t)
        {
            int total = Math.Max(from.Length, to.Length);
            int typed = Math.Max(0, Math.Min(total, (int)Math.Round(total * t, MidpointRounding.AwayFromZero)));
            return to.Substring(0, Math.Min(typed, to.Length)) + (typed < from.Length ? from.Substring(typed) : "");
        }
    }
}
