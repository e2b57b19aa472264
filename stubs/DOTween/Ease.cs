// Stand-in for DG.Tweening.Ease (DOTween library): the easing curves the game names, as ratio 0..1 -> 0..1.
// Default for a tween is OutQuad. Flash blinks: up, down and up again in three equal linear strokes,
// ending on the end value.
using System;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InBack, OutBack, Flash }

    internal static class Easing
    {
        private const float BACK = 1.70158f;

        internal static float evaluate(Ease p_ease, float p_t)
        {
            p_t = Math.Clamp(p_t, 0f, 1f);
            switch (p_ease)
            {
                case Ease.OutQuad:
                    return 1f - (1f - p_t) * (1f - p_t);
                case Ease.InBack:
                    return p_t * p_t * ((BACK + 1f) * p_t - BACK);
                case Ease.OutBack:
                    float l_u = p_t - 1f;
                    return 1f + l_u * l_u * ((BACK + 1f) * l_u + BACK);
                case Ease.Flash:
                    float l_s = p_t * 3f;
                    return l_s <= 1f ? l_s : l_s <= 2f ? 2f - l_s : l_s - 2f;
                default:
                    return p_t;
            }
        }
    }
}
