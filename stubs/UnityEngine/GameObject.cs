// Stand-in for UnityEngine.GameObject, Component and Behaviour (Unity engine): a node of the scene
// graph with its components, active flags and scene; a live object gets its life-cycle calls.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_live;          // in a scene (not a prefab asset)
        internal SceneData m_scene;    // meaningful on a root

        public GameObject() : this("New Game Object") { }

        public GameObject(string p_name, params Type[] p_components)
            : this(p_name, Array.Exists(p_components ?? Type.EmptyTypes, p_t => p_t == typeof(RectTransform)), false)
        {
            m_scene = Engine.s_activeScene;
            Engine.MakeLive(this);
            foreach (Type l_type in p_components ?? Type.EmptyTypes)
                if (!typeof(Transform).IsAssignableFrom(l_type)) AddComponent(l_type);
        }

        internal GameObject(string p_name, bool p_rect, bool p_unused)
        {
            name = p_name;
            m_transform = p_rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool p_value)
        {
            if (p_value == m_activeSelf) return;
            bool l_was = activeInHierarchy;
            m_activeSelf = p_value;
            if (!m_live || m_destroyed) return;
            if (l_was && !activeInHierarchy) Engine.Deactivate(this);
            else if (!l_was && activeInHierarchy) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type p_type)
        {
            Component l_c = (Component)Activator.CreateInstance(p_type, true);
            l_c.m_gameObject = this;
            m_components.Add(l_c);
            Serialization.FillNulls(l_c);
            if (m_live)
            {
                Engine.s_components.Add(l_c);
                if (activeInHierarchy) Engine.Enable(l_c);
            }
            return l_c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        /// <summary>
        /// Any type is accepted here, and one that no component matches gives null; Unity's
        /// GetComponent throws an ArgumentException for a type that neither derives from Component
        /// nor is an interface.
        /// </summary>
        public Component GetComponent(Type p_type)
        {
            foreach (Component l_c in m_components)
                if (p_type.IsInstanceOfType(l_c) && !l_c.m_destroyed) return l_c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> l_list = new List<T>();
            foreach (Component l_c in m_components)
                if (l_c is T l_t && !l_c.m_destroyed) l_list.Add(l_t);
            return l_list.ToArray();
        }

        public T GetComponentInChildren<T>(bool p_includeInactive = false)
        {
            T[] l_all = GetComponentsInChildren<T>(p_includeInactive);
            return l_all.Length > 0 ? l_all[0] : default(T);
        }

        /// Depth first, this object first; inactive children are skipped unless asked for.
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false)
        {
            List<T> l_list = new List<T>();
            Collect(this, l_list, p_includeInactive);
            return l_list.ToArray();
        }

        private static void Collect<T>(GameObject p_go, List<T> p_list, bool p_includeInactive)
        {
            if (!p_includeInactive && !p_go.m_activeSelf) return;
            p_list.AddRange(p_go.GetComponents<T>());
            foreach (Transform l_child in p_go.m_transform.m_children) Collect(l_child.gameObject, p_list, p_includeInactive);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;        // Awake called
        internal bool m_enabledCalled; // OnEnable called and OnDisable not since
        internal bool m_started;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.m_transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool p_includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(p_includeInactive); }
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(p_includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (!m_gameObject.m_live || m_destroyed || !m_awoken || !m_gameObject.activeInHierarchy) return;
                if (value) Engine.Enable(this);
                else Engine.Disable(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }
}
