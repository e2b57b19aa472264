// Stand-in for UnityEngine.SceneManagement (Unity engine): named scenes that start empty. Objects
// made while a scene is active belong to it (children follow their root); unloading destroys them,
// except those kept by DontDestroyOnLoad. Loads and unloads finish on the next frame.
namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public readonly string name;
        public bool loaded;
        public SceneData(string p_name) { name = p_name; }
    }

    public enum LoadSceneMode { Additive }

    public struct Scene
    {
        internal readonly SceneData m_data;
        internal Scene(SceneData p_data) { m_data = p_data; }

        public bool isLoaded { get { return m_data != null && m_data.loaded; } }
    }

    public static class SceneManager
    {
        /// Loads the scene beside the others; it becomes active only when set so.
        public static AsyncOperation LoadSceneAsync(string p_name, LoadSceneMode p_mode)
        {
            SceneData l_scene = new SceneData(p_name);
            Engine.s_scenes.Add(l_scene);
            return new AsyncOperation(() => l_scene.loaded = true);
        }

        public static AsyncOperation UnloadSceneAsync(string p_name)
        {
            SceneData l_scene = Engine.s_scenes.Find(p_s => p_s.name == p_name && p_s.loaded);
            if (l_scene == null) return null;
            Unload(l_scene);
            return new AsyncOperation(null);
        }

        private static void Unload(SceneData p_scene)
        {
            p_scene.loaded = false;
            Engine.s_scenes.Remove(p_scene);
            foreach (GameObject l_go in Engine.s_objects)
                if (l_go.transform.m_parent == null && l_go.m_scene == p_scene) Object.Destroy(l_go);
            if (Engine.s_scenes.Count == 0) Engine.s_scenes.Add(new SceneData("Main") { loaded = true });
            if (Engine.s_activeScene == p_scene) Engine.s_activeScene = Engine.s_scenes[0];
        }

        public static Scene GetSceneByName(string p_name)
        {
            return new Scene(Engine.s_scenes.Find(p_s => p_s.name == p_name));
        }

        public static bool SetActiveScene(Scene p_scene)
        {
            if (!p_scene.isLoaded) return false;
            Engine.s_activeScene = p_scene.m_data;
            return true;
        }
    }
}
