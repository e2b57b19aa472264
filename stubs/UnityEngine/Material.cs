// Stand-in for UnityEngine.Material (Unity engine): holds the colour and the texture offset a shader would use.
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;

        public Material(string p_name)
        {
            name = p_name;
        }

        public Material(Material p_source) : this(p_source.name)
        {
            color = p_source.color;
            mainTextureOffset = p_source.mainTextureOffset;
        }
    }
}
