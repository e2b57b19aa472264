/*
 * Sizes the camera so its view spans m_tiles world units across, then refreshes ProCamera2D if one
 * exists.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraSizeFitter : MonoBehaviour {
	
	private Camera m_camera;
	
	[SerializeField]
	private int m_tiles = 16;

	void Awake () {
		m_camera = GetComponent <Camera> ();
		
		// Visible width is 2 × size × aspect, so 16 tiles at aspect 2 gives size 4.
		m_camera.orthographicSize = m_tiles / (m_camera.aspect * 2);

		ProCamera2D _proCamera = ProCamera2D.Instance;
		if (_proCamera != null) {
			_proCamera.CalculateScreenSize ();
		}
	}
}
