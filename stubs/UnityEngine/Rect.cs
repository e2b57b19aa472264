// Stand-in for UnityEngine.Rect (Unity engine): a rectangle by position and size (Sprite.Create's area).
namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float p_x, float p_y, float p_width, float p_height)
        {
            x = p_x; y = p_y; width = p_width; height = p_height;
        }
    }
}
