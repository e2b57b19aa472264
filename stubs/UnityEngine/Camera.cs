// Stand-in for UnityEngine.Camera (Unity engine): renders nothing; holds its view size and background colour.
// main is the first live, enabled camera; the aspect follows Screen unless set.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        private float m_aspect = -1f;

        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (float)Screen.width / Screen.height; }
            set { m_aspect = value; }
        }

        public static Camera main
        {
            get
            {
                foreach (Camera l_camera in FindObjectsOfType<Camera>())
                {
                    if (l_camera.isActiveAndEnabled) return l_camera;
                }
                return null;
            }
        }
    }
}
