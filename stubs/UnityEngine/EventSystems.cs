// Stand-in for UnityEngine.EventSystems (Unity engine UI): the live EventSystem, the pointer handler
// interfaces, and the dispatch of Engine.Click: press -> OnPointerEnter, OnPointerDown; release ->
// OnPointerUp, Button.onClick (when interactable), OnPointerExit. Each event goes to the handlers on
// the clicked object, or on its nearest ancestor that has one.
using System;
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
