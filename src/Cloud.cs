/*
 * Scrolls a tiled cloud strip over the level. initialize caches the renderer, map and camera and
 * sizes the strip to the level width plus two units. move re-centres the strip over the level's
 * columns at 2.5 units above the camera's y and sets the texture offset from the controller's
 * turnFrames, so the scrolling follows the game's frame count rather than real time. undo leaves
 * behind a fading copy of the current cloud, which destroys itself when the fade ends.
 */
using DG.Tweening;
using UnityEngine;

public class Cloud : MonoBehaviour
{
    private float m_pixelSize;
    private SpriteRenderer m_renderer;
    private float m_targetPosition;
    private GameController m_controller;
    private MapController m_map;
    private Camera m_cam;

    public Cloud()
    {
    }

    public void initialize(GameController p_controller)
    {
        m_controller = p_controller;
        m_renderer = GetComponent<SpriteRenderer>();
        // One texel as a fraction of the texture width; for example, 1/256 for a texture 256
        // pixels wide.
        m_pixelSize = (1f / m_renderer.sprite.texture.width);
        m_renderer.material.mainTextureOffset = Vector2.zero;
        m_map = m_controller.map;
        m_cam = m_controller.cam;
        calculateSize();
    }

    public void undo()
    {
        GameObject ghost = new GameObject("undo_" + name, typeof(SpriteRenderer));
        ghost.transform.position = m_renderer.transform.position;
        ghost.transform.localScale = transform.localScale;
        SpriteRenderer ghostRenderer = ghost.GetComponent<SpriteRenderer>();
        ghostRenderer.sprite = m_renderer.sprite;
        ghostRenderer.drawMode = m_renderer.drawMode;
        ghostRenderer.size = m_renderer.size;
        // The ghost fades a copy of the material, so the live cloud's stays as it is.
        ghostRenderer.material = new Material(m_renderer.material);
        ghostRenderer.material.mainTextureOffset = m_renderer.material.mainTextureOffset;
        // The copy is drawn one sorting order above the live cloud so that its fade shows over it.
        ghostRenderer.sortingOrder = m_renderer.sortingOrder + 1;
        ghostRenderer.material.DOFade(0f, 0.6f).OnComplete( () => {
            Destroy( ghost );
        } );
    }

    public void move()
    {
        updatePosition();
        // The offset is recomputed rather than added to: each frame counted shifts it by two
        // texels, so 10 frames gives -20 texels.
        m_renderer.material.mainTextureOffset = new Vector2(-(m_pixelSize * 2f) * m_controller.turnFrames, 0f);
    }

    public void calculateSize()
    {
        m_renderer.size = new Vector2(m_map.level.width + 2, m_renderer.size.y);
    }

    public void updatePosition()
    {
        // x is the middle of the level's columns; a width of 10 gives 4.5, halfway between cells 0
        // and 9.
        transform.position = new Vector2(m_map.level.width * 0.5f - 0.5f, m_cam.transform.position.y + 2.5f);
    }
}
