// Stand-in for UnityEngine.Sprite (Unity engine): art is not loaded; a sprite named in a prefab is a blank
// one of that name over a blank texture of the same name.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture;

        public Sprite(string p_name)
        {
            name = p_name;
            texture = new Texture2D(p_name);
        }

        // The area, pivot and pixels per unit only matter to drawing, which is not rebuilt.
        public static Sprite Create(Texture2D p_texture, Rect p_rect, Vector2 p_pivot, float p_pixelsPerUnit)
        {
            Sprite l_sprite = new Sprite(p_texture.name);
            l_sprite.texture = p_texture;
            return l_sprite;
        }
    }
}
