/*
 * Enemy-team floor hatch with two phases. While closed, it opens when an entity whose id has the
 * PLAYER bit stands on its cell. While open, it waits until its cell holds no entity and no player
 * missile, then creates a walker facing the player and closes. The phase is saved and restored
 * through Meta.
 */
using UnityEngine;

public class SpawnWalker : Entity {

    private bool m_spawning;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x400;
        layer = MapController.PHYSICS_LAYER;

        m_spawning = false;

        team = ENEMY;
        setRenderOrder(6);
    }

    public override void checkCollision(bool init = false) {
        // The initial collision pass does nothing.
        if (init) {
            return;
        }

        if (m_spawning) {
            Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, position);
            Entity playerMissile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position);

            if (entity == null && playerMissile == null) {
                int dir = -1;
                // The walker faces right only when the player is strictly to the right; an equal x
                // gives -1.
                if (m_controller.player.position.x > position.x) {
                    dir = 1;
                }
                m_map.createWalker(position, dir);
                m_spawning = false;

                m_animator.Play("CLOSE");
            }
        } else {
            Entity other = m_map.getEntity(MapController.ENTITY_LAYER, position);
            // Only a layer-1 entity whose id has the PLAYER bit set opens it.
            if (other != null && (other.id & PLAYER) != 0) {
                m_spawning = true;
                m_animator.Play("OPEN");
                AudioManager.Instance.play("Vampire/Spawn", 0);
            }
        }
    }

    public override void applyMeta(Meta p_meta) {
        base.applyMeta(p_meta);
        // The cast expects the bool that getMeta stored under "spawning"; the static OPENED and
        // CLOSED clips show the restored phase without replaying a transition.
        m_spawning = (bool) p_meta.values["spawning"];

        if (m_spawning) {
            m_animator.Play("OPENED");
        } else {
            m_animator.Play("CLOSED");
        }
    }

    public override Meta getMeta() {
        Meta meta = base.getMeta();
        meta.values.Add("spawning", m_spawning);

        return meta;
    }
}
