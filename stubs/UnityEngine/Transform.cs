// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): parent and children, local
// position / scale / euler angles, and world values through the parents as 2D affine transforms
// (a -1 scale mirrors the children, z rotation turns them).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal float m_px, m_py, m_pz;
        internal float m_sx = 1f, m_sy = 1f, m_sz = 1f;
        internal float m_ex, m_ey, m_ez;

        internal Transform() { }

        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public Transform root { get { Transform l_t = this; while (l_t.m_parent != null) l_t = l_t.m_parent; return l_t; } }
        public Transform GetChild(int p_index) { return m_children[p_index]; }

        /// A descendant by a path of child names separated by '/'; inactive children count.
        public Transform Find(string p_path)
        {
            Transform l_t = this;
            foreach (string l_part in p_path.Split('/'))
            {
                Transform l_next = null;
                foreach (Transform l_c in l_t.m_children)
                    if (l_c.gameObject.name == l_part && !l_c.m_destroyed) { l_next = l_c; break; }
                if (l_next == null) return null;
                l_t = l_next;
            }
            return l_t;
        }

        public void SetParent(Transform p_parent) { SetParent(p_parent, true); }

        public void SetParent(Transform p_parent, bool p_worldPositionStays)
        {
            if (p_parent == m_parent) return;
            GameObject l_go = gameObject;
            bool l_wasActive = l_go.activeInHierarchy;
            Vector3 l_position = position, l_scale = lossyScale;
            float l_rotation = WorldRotation();
            SceneManagement.SceneData l_scene = root.gameObject.m_scene;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p_parent;
            if (p_parent != null) p_parent.m_children.Add(this);
            else l_go.m_scene = l_scene;
            if (p_worldPositionStays)
            {
                Vector3 l_parentScale = p_parent != null ? p_parent.lossyScale : new Vector3(1f, 1f, 1f);
                m_sx = Divide(l_scale.x, l_parentScale.x);
                m_sy = Divide(l_scale.y, l_parentScale.y);
                m_sz = Divide(l_scale.z, l_parentScale.z);
                m_ez = l_rotation - (p_parent != null ? p_parent.WorldRotation() : 0f);
                position = l_position;
            }
            if (!l_go.m_live || l_go.m_destroyed) return;
            if (l_wasActive && !l_go.activeInHierarchy) Engine.Deactivate(l_go);
            else if (!l_wasActive && l_go.activeInHierarchy) Engine.Activate(l_go);
        }

        private static float Divide(float p_a, float p_b) { return p_b == 0f ? p_a : p_a / p_b; }

        public Vector3 localPosition
        {
            get { return new Vector3(m_px, m_py, m_pz); }
            set { m_px = value.x; m_py = value.y; m_pz = value.z; }
        }

        public Vector3 localScale
        {
            get { return new Vector3(m_sx, m_sy, m_sz); }
            set { m_sx = value.x; m_sy = value.y; m_sz = value.z; }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (m_parent == null) return localScale;
                Vector3 l_p = m_parent.lossyScale;
                return new Vector3(l_p.x * m_sx, l_p.y * m_sy, l_p.z * m_sz);
            }
        }

        /// <summary>
        /// The z angle comes back as the world rotation composed through the parents, but x and y
        /// come back as stored locally and are never composed, unlike Unity, whose eulerAngles
        /// gives the world rotation on all three axes.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return new Vector3(m_ex, m_ey, Angle(WorldRotation())); }
            set { m_ex = value.x; m_ey = value.y; m_ez = value.z - (m_parent != null ? m_parent.WorldRotation() : 0f); }
        }

        private static float Angle(float p_degrees) { float l_a = p_degrees % 360f; return l_a < 0f ? l_a + 360f : l_a; }

        private float WorldRotation() { return m_ez + (m_parent != null ? m_parent.WorldRotation() : 0f); }

        public Vector3 position
        {
            get
            {
                float[] l_m = WorldMatrix();
                return new Vector3(l_m[4], l_m[5], WorldZ());
            }
            set
            {
                if (m_parent == null) { localPosition = value; return; }
                float[] l_m = m_parent.WorldMatrix();
                float l_det = l_m[0] * l_m[3] - l_m[1] * l_m[2];
                float l_dx = value.x - l_m[4], l_dy = value.y - l_m[5];
                if (l_det != 0f)
                {
                    m_px = (l_m[3] * l_dx - l_m[2] * l_dy) / l_det;
                    m_py = (-l_m[1] * l_dx + l_m[0] * l_dy) / l_det;
                }
                m_pz = value.z - m_parent.WorldZ();
            }
        }

        private float WorldZ() { return m_pz + (m_parent != null ? m_parent.WorldZ() : 0f); }

        /// { a, b, c, d, tx, ty }: x' = a x + c y + tx, y' = b x + d y + ty.
        private float[] WorldMatrix()
        {
            // Only m_ez enters the matrix, so x and y rotations, on this node or on a parent,
            // never move or turn anything, unlike Unity's full 3D transforms.
            double l_r = m_ez * System.Math.PI / 180.0;
            float l_cos = (float)System.Math.Cos(l_r), l_sin = (float)System.Math.Sin(l_r);
            float[] l_local = { l_cos * m_sx, l_sin * m_sx, -l_sin * m_sy, l_cos * m_sy, m_px, m_py };
            if (m_parent == null) return l_local;
            float[] l_p = m_parent.WorldMatrix();
            return new float[] {
                l_p[0] * l_local[0] + l_p[2] * l_local[1], l_p[1] * l_local[0] + l_p[3] * l_local[1],
                l_p[0] * l_local[2] + l_p[2] * l_local[3], l_p[1] * l_local[2] + l_p[3] * l_local[3],
                l_p[0] * l_local[4] + l_p[2] * l_local[5] + l_p[4], l_p[1] * l_local[4] + l_p[3] * l_local[5] + l_p[5] };
        }

        internal void CopyTo(Transform p_target)
        {
            p_target.m_px = m_px; p_target.m_py = m_py; p_target.m_pz = m_pz;
            p_target.m_sx = m_sx; p_target.m_sy = m_sy; p_target.m_sz = m_sz;
            p_target.m_ex = m_ex; p_target.m_ey = m_ey; p_target.m_ez = m_ez;
        }
    }

    /// A UI node: the anchored position is the local position.
    public class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_px, m_py); }
            set { m_px = value.x; m_py = value.y; }
        }
    }
}
