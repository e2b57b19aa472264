// Stand-in for UnityEngine.Screen (Unity engine): a portrait phone screen of 720 x 1280 unless a host or test sets it.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
    }
}
