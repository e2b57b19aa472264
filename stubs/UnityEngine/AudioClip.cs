// Stand-in for UnityEngine.AudioClip (Unity engine): no samples; a clip named in a prefab is a blank one of
// that name, one second long unless the prefab says otherwise.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;

        public AudioClip(string p_name)
        {
            name = p_name;
        }
    }
}
