// Stand-in for UnityEngine.Application (Unity engine): the platform and network state are settings a host or
// test sets (default: Android, reachable); OpenURL logs "url: <address>" and records it; Quit logs "quit" and
// sets quitRequested, which the host reads. Engine.Reset clears the records, not the settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool quitRequested;
        public static readonly List<string> openedUrls = new List<string>();

        static Application()
        {
            Engine.onReset += () => { quitRequested = false; openedUrls.Clear(); };
        }

        public static void OpenURL(string p_url)
        {
            openedUrls.Add(p_url);
            Engine.Log("url: " + p_url);
        }

        public static void Quit()
        {
            quitRequested = true;
            Engine.Log("quit");
        }
    }
}
