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
    }
}
