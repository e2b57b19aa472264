using UnityEngine;

/// <summary>
/// Input flags from InputController: a tap, or a swipe along its main axis. IdleState tests them
/// as a mask.
/// </summary>
public static class SwipeDirection
{
    public const int TAP = 2;
    public const int UP = 4;
    public const int DOWN = 8;
    public const int LEFT = 16;
    public const int RIGHT = 32;

    /// <summary>
    /// The unit step of a swipe flag; zero for a tap or no input.
    /// </summary>
    public static Vector2 getDirection(int p_flags)
    {
        if ((p_flags & UP) != 0)
        {
            return Vector2.up;
        }
        if ((p_flags & DOWN) != 0)
        {
            return Vector2.down;
        }
        if ((p_flags & LEFT) != 0)
        {
            return Vector2.left;
        }
        if ((p_flags & RIGHT) != 0)
        {
            return Vector2.right;
        }
        return Vector2.zero;
    }
}
