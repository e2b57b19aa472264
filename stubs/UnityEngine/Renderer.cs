// Stand-in for UnityEngine.Renderer (Unity engine): nothing is drawn; it holds whether it is enabled, its
// sorting order and its material (made on first use; an assigned one is used as it is).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        private Material m_material;

        public Material material
        {
            get { return m_material ?? (m_material = new Material(name)); }
            set { m_material = value; }
        }
    }
}
