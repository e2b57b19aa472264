/*
 * Trap door tied to a separate switch cell; it is open exactly while some entity occupies that
 * cell on the entity layer. setSwitch must be called before the first checkCollision, which reads
 * the switch position and animator. Each open or close swaps the door's id, plays both animators,
 * and plays the switch and door sounds scaled by distance to the player. Undo state passes through
 * the open flag in Meta.
 */
using UnityEngine;

public class TrapDoor : Entity {

    private Vector2 m_switchPos;
    private SpriteAnimation m_switchAnimator;
    private bool m_open;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x20;
        layer = MapController.PHYSICS_LAYER;
        setRenderOrder(6);
    }

    public void setSwitch(Vector2 p_pos, SpriteAnimation p_animator) {
        m_switchPos = p_pos;
        m_switchAnimator = p_animator;
    }

    public override void checkCollision(bool init = false) {
        // Any entity on the switch cell counts, whatever its team or type.
        Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_switchPos);

        if (null != entity) {
            // Work happens only when the state changes, so sounds and animations are not replayed
            // on every check.
            if (!m_open) {
                m_open = true;
                id = 0x40;
                m_animator.Play("OPEN");
                m_switchAnimator.Play("OPEN");

                AudioManager.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3, 1f);
                AudioManager.Instance.playDistanceSound("Gameplay/TrapDoor", m_controller.player.position, position, 3, 1f);
            }
        } else {
            if (m_open) {
                m_open = false;
                id = 0x20;
                m_animator.Play("CLOSE");
                m_switchAnimator.Play("CLOSE");

                AudioManager.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3, 1f);
                AudioManager.Instance.playDistanceSound("Gameplay/TrapDoor", m_controller.player.position, position, 3, 1f);
            }
        }
    }

    public override void applyMeta(Meta p_meta) {
        base.applyMeta(p_meta);

        // Restoring sets the animations directly without sounds, and skips Play when the clip is
        // already current.
        m_open = (bool)p_meta.values["open"];
        if (m_open) {
            if (!m_animator.currentAnimationName.Equals("OPEN")) {
                m_animator.Play("OPEN");
            }
            if (!m_switchAnimator.currentAnimationName.Equals("OPEN")) {
                m_switchAnimator.Play("OPEN");
            }
        } else {
            if (!m_animator.currentAnimationName.Equals("CLOSE")) {
                m_animator.Play("CLOSE");
            }
            if (!m_switchAnimator.currentAnimationName.Equals("CLOSE")) {
                m_switchAnimator.Play("CLOSE");
            }
        }
    }

    public override Meta getMeta() {
        Meta meta = base.getMeta();
        meta.values.Add("open", m_open);

        return meta;
    }
}
