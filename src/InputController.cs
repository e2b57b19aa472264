using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns a press and release on the play field into a SwipeDirection flag: a tap when the pointer
/// moved less than TAP_DISTANCE pixels, else a swipe along the main axis of the drag.
/// </summary>
public class InputController : MonoBehaviour
{
    public const float TAP_DISTANCE = 40f;

    private bool m_pressed;
    private Vector2 m_pressPosition;

    /// <summary>
    /// Call once a frame; gives the flag on the frame of the release and 0 otherwise. Presses that
    /// start on the UI are left to the UI.
    /// </summary>
    public int getSwipeDirection()
    {
        if (Input.GetMouseButtonDown(0))
        {
            m_pressed = !EventSystem.current.IsPointerOverGameObject();
            m_pressPosition = Input.mousePosition;
        }
        if (!m_pressed || !Input.GetMouseButtonUp(0))
        {
            return 0;
        }
        m_pressed = false;
        Vector2 l_drag = (Vector2)Input.mousePosition - m_pressPosition;
        if (l_drag.magnitude < TAP_DISTANCE)
        {
            return SwipeDirection.TAP;
        }
        // Screen y grows upwards, so a release above the press is UP.
        if (Mathf.Abs(l_drag.x) > Mathf.Abs(l_drag.y))
        {
            return l_drag.x > 0f ? SwipeDirection.RIGHT : SwipeDirection.LEFT;
        }
        return l_drag.y > 0f ? SwipeDirection.UP : SwipeDirection.DOWN;
    }
}
