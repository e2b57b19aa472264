// Stand-in for DOTween's shortcut and settings extension methods (DOTween library): DOScale, DOFade,
// DOColor, DOPunchPosition on the engine stand-in's objects, and SetEase, SetLoops, OnComplete.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform p_target, float p_endValue, float p_duration)
        {
            Vector3 l_end = new Vector3(p_endValue, p_endValue, p_endValue);
            return new Tweener(p_target, p_duration, () =>
            {
                Vector3 l_start = p_target.localScale;
                return r => p_target.localScale = Vector3.LerpUnclamped(l_start, l_end, r);
            });
        }

        public static Tweener DOFade(this CanvasGroup p_target, float p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                float l_start = p_target.alpha;
                return r => p_target.alpha = l_start + (p_endValue - l_start) * r;
            });
        }

        public static Tweener DOFade(this SpriteRenderer p_target, float p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                float l_start = p_target.color.a;
                return r => { Color l_c = p_target.color; l_c.a = l_start + (p_endValue - l_start) * r; p_target.color = l_c; };
            });
        }

        public static Tweener DOFade(this Material p_target, float p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                float l_start = p_target.color.a;
                return r => { Color l_c = p_target.color; l_c.a = l_start + (p_endValue - l_start) * r; p_target.color = l_c; };
            });
        }

        public static Tweener DOColor(this Camera p_target, Color p_endValue, float p_duration)
        {
            return new Tweener(p_target, p_duration, () =>
            {
                Color l_start = p_target.backgroundColor;
                return r => p_target.backgroundColor = Color.LerpUnclamped(l_start, p_endValue, r);
            });
        }

        // Shakes the local position along p_punch and back: p_vibrato swings over the tween, shrinking to
        // nothing at the end, the swings the other way scaled by p_elasticity; ends where it started.
        // Runs linearly. Snapping to whole units is not offered: the game never asks for it.
        public static Tweener DOPunchPosition(this Transform p_target, Vector3 p_punch, float p_duration,
            int p_vibrato, float p_elasticity, bool p_snapping)
        {
            int l_swings = Math.Max(1, p_vibrato);
            Tweener l_tween = new Tweener(p_target, p_duration, () =>
            {
                Vector3 l_start = p_target.localPosition;
                return r =>
                {
                    float l_wave = (float)Math.Sin(2.0 * Math.PI * l_swings * r) * (1f - r);
                    if (l_wave < 0f) l_wave *= p_elasticity;
                    p_target.localPosition = l_start + p_punch * l_wave;
                };
            });
            l_tween.ease = Ease.Linear;
            return l_tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T p_tween, Ease p_ease) where T : Tween
        {
            p_tween.ease = p_ease;
            return p_tween;
        }

        // p_loops -1 repeats forever.
        public static T SetLoops<T>(this T p_tween, int p_loops) where T : Tween
        {
            p_tween.loops = p_loops;
            return p_tween;
        }

        public static T OnComplete<T>(this T p_tween, Action p_action) where T : Tween
        {
            p_tween.onComplete = p_action;
            return p_tween;
        }
    }
}
