/*
 * A vertical gate that takes up m_length cells on the physics layer below its own position and is
 * opened by whatever stands on its switch cell. checkCollision reads the switch cell and sets
 * m_open. Each planMove then raises the gate one cell while it is open, or lowers it one cell
 * while it is closed and the cell below is free. render eases the sprite height toward the current
 * length. The length and open state are saved in the meta, and applyMeta registers the gate cells
 * again.
 */
using UnityEngine;

public class Portcullis : Entity
{
    public const float PORTCULLIS_HEAD_LENGTH = 1.15625f;
    public const float PORTCULLIS_BODY_LENGTH = 1;

    [SerializeField]
    SpriteRenderer m_portcullis;
    Vector2 m_switchPos;
    SpriteAnimation m_switchAnimator;
    bool m_open;

    int m_length;

    Vector2 m_headFuturePosition {
        get {
            // The cell one below the current bottom, which dropGate tests before growing.
            return position - Vector2.up * (m_length + 1);
        }
    }

    Vector2 m_headPosition {
        get {
            return position - Vector2.up * m_length;
        }
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = NO_STAKE_WALL;
        layer = MapController.PHYSICS_LAYER;
        team = PLAYER;
        direction = Vector2.zero;
        setRenderOrder(0);
        m_portcullis.sortingOrder = m_renderer.sortingOrder - 1;
        // On spawn the gate drops as far as it can in one go, so it starts fully closed.
        while (dropGate()) {
        }
    }

    public void setSwitch(Vector2 p_pos, SpriteAnimation p_animator)
    {
        m_switchPos = p_pos;
        m_switchAnimator = p_animator;
    }

    public override void planMove()
    {
        direction = Vector2.zero;

        if (m_open) {
            if (m_length > 0) {
                // Frees the bottom cell before shrinking, so the cell removed is the one at the
                // current length.
                m_map.removeEntity(MapController.PHYSICS_LAYER, this, m_headPosition);
                m_length--;
                direction = Vector2.up;
                AudioManager.Instance.playDistanceSound("Portcullis/Move", m_controller.player.position, position, 6);
            }
        } else if (dropGate()) {
            direction = Vector2.down;
            AudioManager.Instance.playDistanceSound("Portcullis/Move", m_controller.player.position, position, 6);
        }
    }

    bool dropGate()
    {
        // The gate grows only into a cell at row 0 or above with nothing on the physics layer and
        // either no entity or a destructible one; a destructible entity there is killed by
        // checkCollision once it is under the gate's bottom.
        if (m_headFuturePosition.y >= 0) {
            Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_headFuturePosition);
            Entity trap = m_map.getEntity(MapController.PHYSICS_LAYER, m_headFuturePosition);

            if (trap == null) {
                if (entity == null || (entity != null && !entity.indestructible)) { 
                    m_length++;
                    Debug.LogFormat("adding port to {0}", m_headPosition);
                    m_map.addEntity(MapController.PHYSICS_LAYER, this, m_headPosition);
                    return true;
                }
            }
        }
        return false;
    }

    public override void checkCollision(bool init = false)
    {
        Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_headPosition);
        
        // A character caught under the gate's bottom is killed.
        if (entity != null && entity is Character) {
            entity.death();
        }

        entity = m_map.getEntity(MapController.ENTITY_LAYER, m_switchPos);

        // Any entity on the switch cell holds the gate open; the switch animation and sound play
        // only when the state changes.
        if (null != entity) {
            if (!m_open) {
                m_open = true;
                m_switchAnimator.Play("OPEN");
                AudioManager.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3);
            }
        } else {
            if (m_open) {
                m_open = false;
                m_switchAnimator.Play("CLOSE");
                AudioManager.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3);
            }
        }
    }

    public override void render()
    {
        if (m_length > -1) {
            // Target height is body length times m_length plus the head: with length 2 that is
            // 3.15625, reached from 2.15625 in three renders of about 0.33.
            float sizeY = PORTCULLIS_BODY_LENGTH * m_length;
            if (m_portcullis.size.y != sizeY + PORTCULLIS_HEAD_LENGTH) {
                Vector2 size = new Vector2(m_portcullis.size.x, sizeY + PORTCULLIS_HEAD_LENGTH);
                m_portcullis.size = Vector2.MoveTowards(m_portcullis.size, size, 0.333333f);
            }
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        m_length = (int) p_meta.values["length"];
        m_open = (bool) p_meta.values["open"];

        // Puts back the cells from one to m_length below the position, the same cells dropGate
        // added.
        for (int i = 1; i < m_length + 1; i++) {
            Vector2 l_pos = new Vector2(position.x, position.y - i);
            Debug.LogFormat("adding port {0}", l_pos);
            m_map.addEntity(MapController.PHYSICS_LAYER, this, l_pos);
        }
        
        // Assumes setSwitch has already supplied the switch animator.
        if (m_open) {
            m_switchAnimator.Play("OPEN");
        } else {
            m_switchAnimator.Play("CLOSE");
        }
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("length", m_length);
        meta.values.Add("open", m_open);
        return meta;
    }
}
