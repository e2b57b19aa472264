// Stand-in for UnityEngine.Color (Unity engine): an RGBA colour of floats 0..1.
using System;

namespace UnityEngine
{
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float p_r, float p_g, float p_b, float p_a) { r = p_r; g = p_g; b = p_b; a = p_a; }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);

        public static Color LerpUnclamped(Color p_a, Color p_b, float p_t) =>
            new Color(p_a.r + (p_b.r - p_a.r) * p_t, p_a.g + (p_b.g - p_a.g) * p_t,
                      p_a.b + (p_b.b - p_a.b) * p_t, p_a.a + (p_b.a - p_a.a) * p_t);

        /// <summary>
        /// Compares the components exactly in this stub, unlike Unity, which treats colours within
        /// a small tolerance as equal.
        /// </summary>
        public static bool operator ==(Color p_a, Color p_b) => p_a.Equals(p_b);
        public static bool operator !=(Color p_a, Color p_b) => !p_a.Equals(p_b);
        public bool Equals(Color p_o) => r.Equals(p_o.r) && g.Equals(p_o.g) && b.Equals(p_o.b) && a.Equals(p_o.a);
        public override bool Equals(object p_o) => p_o is Color l_c && Equals(l_c);
        public override int GetHashCode() => HashCode.Combine(r + 0f, g + 0f, b + 0f, a + 0f);
    }
}
