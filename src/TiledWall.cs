using UnityEngine;

public class TiledWall : Entity {

    // put the sprite in that it's going to check for; for instance a mid sprite that checks for itself above an 
    // below itself
    [SerializeField]
    private string tileId;
    [SerializeField]
    private Sprite m_topSprite;
    [SerializeField]
    private Sprite m_middleSprite;
    [SerializeField]
    private Sprite m_bottomSprite;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x1;
    }

    /// <summary>
    /// Reads neighbours from the map, so call it only after every wall of the level is placed.
    /// Non-wall neighbours count as absent. A neighbour with another tileId is no match, and the
    /// sprite may then be left unchanged.
    /// </summary>
    public void configureSprite() {
        TiledWall above = m_map.getEntity(layer, position + Vector2.up) as TiledWall;
        TiledWall below = m_map.getEntity(layer, position + Vector2.down) as TiledWall;

        if (null != above && null != below) {
            // > 2 tiles high
            if (above.tileId.Equals(tileId) && below.tileId.Equals(tileId)) {
                m_renderer.sprite = m_middleSprite;
            // bottom
            } else if (above.tileId.Equals(tileId)) {
                m_renderer.sprite = m_bottomSprite;
            // top
            } else if (below.tileId.Equals(tileId)) {
                m_renderer.sprite = m_topSprite;
            }
        } else if (null != above) {
            // 2 tiles high, this tile is bottom
            if (above.tileId.Equals(tileId)) {
                m_renderer.sprite = m_bottomSprite;
            }
        } else if (null != below) {
            // 2 tiles high, this tile is top
            if (below.tileId.Equals(tileId)) {
                m_renderer.sprite = m_topSprite;
            }
        } else {
            // single tile high
            m_renderer.sprite = m_bottomSprite;
        }
    }
}
