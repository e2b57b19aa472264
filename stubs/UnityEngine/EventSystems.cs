// Stand-in for UnityEngine.EventSystems (Unity engine UI): the live EventSystem, the pointer handler
// interfaces, and the dispatch of Engine.Click: press -> OnPointerEnter, OnPointerDown; release ->
// OnPointerUp, Button.onClick (when interactable), OnPointerExit. Each event goes to the handlers on
// the clicked object, or on its nearest ancestor that has one. Nothing has a size: every UI object
// is taken to fill the screen, so a shown CanvasGroup drawn over another object covers it.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    /// What a pointer handler is handed; the game's handlers read none of it.
    public class PointerEventData
    {
        public PointerEventData(EventSystem p_eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        private void OnEnable() { current = this; }
        private void OnDisable() { if (current == this) current = null; }

        /// True from the frame a Click presses a UI object to the frame it releases it.
        public bool IsPointerOverGameObject() { return Engine.s_overUI; }

        /// Whether rays reach p_go: no CanvasGroup on it or above it lets them through.
        internal static bool Raycastable(GameObject p_go)
        {
            for (Transform l_t = p_go.transform; l_t != null; l_t = l_t.m_parent)
            {
                CanvasGroup l_group = l_t.GetComponent<CanvasGroup>();
                if (l_group == null || !l_group.enabled) continue;
                if (!l_group.blocksRaycasts) return false;
            }
            return true;
        }

        /// Whether rays stop before p_go: a CanvasGroup that is shown (alpha above 0 with its
        /// parents' groups), blocks rays, and is drawn after p_go, outside p_go's own branch.
        internal static bool Covered(GameObject p_go)
        {
            List<int> l_order = DrawOrder(p_go.transform);
            foreach (CanvasGroup l_group in Object.FindObjectsOfType<CanvasGroup>())
            {
                Transform l_t = l_group.transform;
                if (!l_group.enabled || Within(p_go.transform, l_t) || Within(l_t, p_go.transform) || !Raycastable(l_group.gameObject)) continue;
                float l_alpha = 1f;
                for (Transform l_up = l_t; l_up != null; l_up = l_up.m_parent)
                {
                    CanvasGroup l_upGroup = l_up.GetComponent<CanvasGroup>();
                    if (l_upGroup != null && l_upGroup.enabled) l_alpha *= l_upGroup.alpha;
                }
                if (l_alpha <= 0f) continue;
                List<int> l_groupOrder = DrawOrder(l_t);
                int l_i = 0;
                while (l_groupOrder[l_i] == l_order[l_i]) l_i++;
                if (l_groupOrder[l_i] > l_order[l_i]) return true;
            }
            return false;
        }

        private static bool Within(Transform p_inner, Transform p_outer)
        {
            for (Transform l_t = p_inner; l_t != null; l_t = l_t.m_parent)
                if (l_t == p_outer) return true;
            return false;
        }

        /// Depth-first draw order: the root's place among the live objects, then each sibling index down to p_t.
        private static List<int> DrawOrder(Transform p_t)
        {
            List<int> l_order = new List<int>();
            for (; p_t.m_parent != null; p_t = p_t.m_parent) l_order.Insert(0, p_t.m_parent.m_children.IndexOf(p_t));
            l_order.Insert(0, Engine.s_objects.IndexOf(p_t.gameObject));
            return l_order;
        }

        internal static void Press(GameObject p_go)
        {
            PointerEventData l_data = new PointerEventData(current);
            Send<IPointerEnterHandler>(p_go, p_h => p_h.OnPointerEnter(l_data));
            Send<IPointerDownHandler>(p_go, p_h => p_h.OnPointerDown(l_data));
        }

        internal static void Release(GameObject p_go)
        {
            if (p_go.m_destroyed || !p_go.activeInHierarchy) return;
            PointerEventData l_data = new PointerEventData(current);
            Send<IPointerUpHandler>(p_go, p_h => p_h.OnPointerUp(l_data));
            Button l_button = null;
            for (Transform l_t = p_go.transform; l_t != null && l_button == null; l_t = l_t.m_parent) l_button = l_t.GetComponent<Button>();
            if (l_button != null && l_button.isActiveAndEnabled && l_button.IsInteractable() && !p_go.m_destroyed && p_go.activeInHierarchy)
                Engine.Run(l_button.onClick.Invoke);
            Send<IPointerExitHandler>(p_go, p_h => p_h.OnPointerExit(l_data));
        }

        private static void Send<T>(GameObject p_go, Action<T> p_call) where T : class
        {
            for (Transform l_t = p_go.transform; l_t != null; l_t = l_t.m_parent)
            {
                bool l_found = false;
                foreach (Component l_c in l_t.gameObject.m_components.ToArray())
                {
                    if (!(l_c is T l_handler) || l_c.m_destroyed || (l_c is Behaviour l_b && !l_b.isActiveAndEnabled)) continue;
                    l_found = true;
                    Engine.Run(() => p_call(l_handler));
                }
                if (l_found) return;
            }
        }
    }
}
