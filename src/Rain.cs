/*
 * Scrolls the sprite's material texture by m_speed per second, keeping the offset within one tile,
 * and resets it on disable.
 */
using UnityEngine;

public class Rain : MonoBehaviour
{

    [SerializeField]
    Vector2 m_speed;

    Vector2 m_offset;

    SpriteRenderer m_renderer;

    void Start()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        m_renderer.material.mainTextureOffset = Vector2.zero;
    }

    void Update()
    {

        m_offset += m_speed * Time.deltaTime;
        // Wraps each axis to its fractional part; C# % keeps the sign of negative offsets.
        m_renderer.material.mainTextureOffset = new Vector2(m_offset.x % 1, m_offset.y % 1);
    }

    void OnDisable()
    {
        m_renderer.material.mainTextureOffset = Vector2.zero;
    }
}
