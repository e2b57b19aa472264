/*
 * Sets the y position to the camera's orthographic size minus three, keeping x.
 */
using UnityEngine;

public class Moon : MonoBehaviour
{

    [SerializeField] Camera m_camera;

    // Use this for initialization
    void Start()
    {
        transform.position = new Vector3(transform.position.x, m_camera.orthographicSize - 3);
    }
}
