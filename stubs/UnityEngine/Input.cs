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

    /// Unity's value for the one key the game reads.
    public enum KeyCode
    {
        Escape = 27
    }
}
