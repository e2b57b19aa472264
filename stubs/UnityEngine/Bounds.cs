// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned box by centre and size (only declared by src/).
namespace UnityEngine
{
    public struct Bounds
    {
    }
}
