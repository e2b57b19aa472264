// Stand-in for UnityEngine.UI (Button, Selectable, Graphic, Image, Text), UnityEngine.Events
// (UnityEvent, UnityAction) and UnityEngine.CanvasGroup (Unity engine UI): they hold their values;
// clicks reach them through EventSystem (see EventSystems.cs).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// A call set up in the prefab: the named public parameterless method on the target's components.
    [Serializable]
    internal sealed class PersistentCall
    {
        public GameObject target;
        public string method = "";
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_persistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction p_call) { m_listeners.Add(p_call); }
        public void RemoveListener(UnityAction p_call) { m_listeners.Remove(p_call); }

        /// The persistent calls first, then the listeners added in code.
        public void Invoke()
        {
            foreach (PersistentCall l_call in m_persistentCalls.ToArray()) InvokePersistent(l_call);
            foreach (UnityAction l_action in m_listeners.ToArray()) l_action();
        }

        private static void InvokePersistent(PersistentCall p_call)
        {
            if (p_call.target == null) return;
            foreach (Component l_c in p_call.target.m_components.ToArray())
            {
                MethodInfo l_m = l_c.GetType().GetMethod(p_call.method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                if (l_m == null || l_c.m_destroyed) continue;
                l_m.Invoke(l_c, null);
                return;
            }
            Debug.LogWarning("UnityEvent: no public method " + p_call.method + "() on " + p_call.target.name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// Its own flag and those of the CanvasGroups above it.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform l_t = transform; l_t != null; l_t = l_t.m_parent)
            {
                CanvasGroup l_group = l_t.GetComponent<CanvasGroup>();
                if (l_group == null || !l_group.enabled) continue;
                if (!l_group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
