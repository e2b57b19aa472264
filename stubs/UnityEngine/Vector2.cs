// Stand-in for UnityEngine.Vector2 (Unity engine): a 2D float vector; Equals/GetHashCode are exact so it
// is a reliable dictionary key, == is Unity's near-equality.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D float vector with Unity's arithmetic, MoveTowards and near-equality ==. Its hash comes
    /// from HashCode.Combine, which is seeded per process, so unlike Unity's fixed hash it differs
    /// from one run to the next.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float p_x, float p_y) { x = p_x; y = p_y; }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public static Vector2 left => new Vector2(-1f, 0f);
        public static Vector2 right => new Vector2(1f, 0f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static float Distance(Vector2 p_a, Vector2 p_b) => (p_a - p_b).magnitude;

        public static Vector2 MoveTowards(Vector2 p_current, Vector2 p_target, float p_maxDelta)
        {
            Vector2 l_diff = p_target - p_current;
            float l_dist = l_diff.magnitude;
            if (l_dist <= p_maxDelta || l_dist == 0f) return p_target;
            return p_current + l_diff / l_dist * p_maxDelta;
        }

        public static Vector2 operator +(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x + p_b.x, p_a.y + p_b.y);
        public static Vector2 operator -(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x - p_b.x, p_a.y - p_b.y);
        public static Vector2 operator -(Vector2 p_a) => new Vector2(-p_a.x, -p_a.y);
        public static Vector2 operator *(Vector2 p_a, float p_d) => new Vector2(p_a.x * p_d, p_a.y * p_d);
        public static Vector2 operator *(float p_d, Vector2 p_a) => new Vector2(p_a.x * p_d, p_a.y * p_d);
        public static Vector2 operator /(Vector2 p_a, float p_d) => new Vector2(p_a.x / p_d, p_a.y / p_d);
        public static bool operator ==(Vector2 p_a, Vector2 p_b) => (p_a - p_b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector2 p_a, Vector2 p_b) => !(p_a == p_b);

        public static implicit operator Vector3(Vector2 p_v) => new Vector3(p_v.x, p_v.y, 0f);
        public static implicit operator Vector2(Vector3 p_v) => new Vector2(p_v.x, p_v.y);

        public bool Equals(Vector2 p_other) => x.Equals(p_other.x) && y.Equals(p_other.y);
        public override bool Equals(object p_other) => p_other is Vector2 l_v && Equals(l_v);
        // + 0f turns -0 into +0, so the hash agrees with Equals (0 == -0).
        public override int GetHashCode() => HashCode.Combine(x + 0f, y + 0f);

        public override string ToString() =>
            "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture) + ")";
    }
}
