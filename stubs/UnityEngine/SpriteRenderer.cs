// Stand-in for UnityEngine.SpriteRenderer (Unity engine): holds the sprite and how it would be drawn.
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple }

    public enum SpriteMaskInteraction { None, VisibleOutsideMask = 2 }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public Vector2 size = Vector2.one;
        public SpriteMaskInteraction maskInteraction;
    }
}
