// Stand-in for UnityEngine.Vector3 (Unity engine): a 3D float vector; Equals/GetHashCode exact, == near-equality.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 3D float vector with the same arithmetic, MoveTowards and near-equality as Vector2, plus
    /// an unclamped lerp.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float p_x, float p_y, float p_z) { x = p_x; y = p_y; z = p_z; }
        public Vector3(float p_x, float p_y) { x = p_x; y = p_y; z = 0f; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public static Vector3 LerpUnclamped(Vector3 p_a, Vector3 p_b, float p_t) =>
            new Vector3(p_a.x + (p_b.x - p_a.x) * p_t, p_a.y + (p_b.y - p_a.y) * p_t, p_a.z + (p_b.z - p_a.z) * p_t);

        public static Vector3 MoveTowards(Vector3 p_current, Vector3 p_target, float p_maxDelta)
        {
            Vector3 l_diff = p_target - p_current;
            float l_dist = l_diff.magnitude;
            if (l_dist <= p_maxDelta || l_dist == 0f) return p_target;
            return p_current + l_diff / l_dist * p_maxDelta;
        }

        public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
        public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
        public static Vector3 operator -(Vector3 p_a) => new Vector3(-p_a.x, -p_a.y, -p_a.z);
        public static Vector3 operator *(Vector3 p_a, float p_d) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
        public static Vector3 operator *(float p_d, Vector3 p_a) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
        public static Vector3 operator /(Vector3 p_a, float p_d) => new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d);
        public static bool operator ==(Vector3 p_a, Vector3 p_b) => (p_a - p_b).sqrMagnitude < 9.99999944E-11f;
        public static bool operator !=(Vector3 p_a, Vector3 p_b) => !(p_a == p_b);

        public bool Equals(Vector3 p_other) => x.Equals(p_other.x) && y.Equals(p_other.y) && z.Equals(p_other.z);
        public override bool Equals(object p_other) => p_other is Vector3 l_v && Equals(l_v);
        /// <summary>
        /// HashCode.Combine is seeded per process, so unlike Unity's hash this one changes between
        /// runs, though it stays stable within one run.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x + 0f, y + 0f, z + 0f);

        public override string ToString() =>
            "(" + x.ToString("F1", CultureInfo.InvariantCulture) + ", " + y.ToString("F1", CultureInfo.InvariantCulture)
            + ", " + z.ToString("F1", CultureInfo.InvariantCulture) + ")";
    }
}
