// Stand-in for Com.LuisPedroFonseca.ProCamera2D.ProCamera2D (ProCamera2D library): the camera rig that
// CameraSizeFitter asks to recompute its screen size. Instance is the live one in the scene, or null.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        public Vector2 ScreenSizeInWorldCoordinates { get; private set; }

        public static ProCamera2D Instance => FindObjectOfType<ProCamera2D>();

        // The view's size in world units, from the camera on the same object.
        public void CalculateScreenSize()
        {
            Camera l_camera = GetComponent<Camera>();
            if (l_camera == null) return;
            float l_height = l_camera.orthographicSize * 2f;
            ScreenSizeInWorldCoordinates = new Vector2(l_height * l_camera.aspect, l_height);
        }
    }
}
