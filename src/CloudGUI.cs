/*
 * Scrolls a sprite's texture to the left at a steady PIXELS_PER_SECOND, independent of game turns,
 * by adding to the material offset every frame.
 */
using UnityEngine;

public class CloudGUI : MonoBehaviour
{
    public const float PIXELS_PER_SECOND = 12;
    private float m_pixelSize;
    private SpriteRenderer m_renderer;

    private void Start()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        m_pixelSize = (1f / m_renderer.sprite.texture.width);
        m_renderer.material.mainTextureOffset = Vector2.zero;
    }

    private void Update()
    {
        move();
    }

    public void move()
    {
        // The offset accumulates, and scaling by deltaTime keeps the speed at 12 texels per second
        // whatever the frame rate.
        m_renderer.material.mainTextureOffset += new Vector2(-m_pixelSize * PIXELS_PER_SECOND * Time.deltaTime, 0f);
    }
}
