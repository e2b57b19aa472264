// Stand-in for UnityEngine.Texture2D (Unity engine): no pixels, only a name and a size (a blank placeholder
// is 64 x 64, the game's pixels per unit).
namespace UnityEngine
{
    public enum FilterMode { Point }

    public class Texture2D : Object
    {
        public const int BLANK_SIZE = 64;

        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode;

        public Texture2D(string p_name) : this(p_name, BLANK_SIZE, BLANK_SIZE) { }

        public Texture2D(string p_name, int p_width, int p_height)
        {
            name = p_name;
            width = p_width;
            height = p_height;
        }
    }
}
