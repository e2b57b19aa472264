// Stand-in for UnityEngine.Mathf (Unity engine): float maths helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static readonly float Epsilon = float.Epsilon;

        public static int Abs(int p_v) => Math.Abs(p_v);
        public static float Abs(float p_v) => Math.Abs(p_v);
        public static int Clamp(int p_v, int p_min, int p_max) => p_v < p_min ? p_min : (p_v > p_max ? p_max : p_v);
        public static float Clamp01(float p_v) => p_v < 0f ? 0f : (p_v > 1f ? 1f : p_v);
    }
}
