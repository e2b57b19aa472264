// Stand-in for UnityEngine.Input and KeyCode (Unity engine): what the frame driver was fed for the
// current frame (Engine.KeyDown / PointerDown / PointerUp / Click). Touch arrives as mouse button 0.
namespace UnityEngine
{
    public static class Input
    {
        public static bool GetKeyDown(KeyCode p_key) { return Engine.s_keys.Contains(p_key); }
        public static bool GetMouseButtonDown(int p_button) { return p_button == 0 && Engine.s_mouseDown; }
        public static bool GetMouseButtonUp(int p_button) { return p_button == 0 && Engine.s_mouseUp; }
        public static Vector3 mousePosition { get { return new Vector3(Engine.s_mouseX, Engine.s_mouseY, 0f); } }
    }

    /// Unity's values for the keys a host may send.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }
}
