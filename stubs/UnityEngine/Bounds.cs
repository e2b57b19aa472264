// Stand-in for UnityEngine.Bounds (Unity engine): only the type, for a field that src/ declares and never reads.
namespace UnityEngine
{
    public struct Bounds
    {
    }
}
