/*
 * A collectible cross on the physics layer, picked up when the player stands on its cell. collect
 * plays a sound, hides the sprite, deactivates the cross and animates it to the HUD. applyMeta
 * reverses this when a restored state is active but the sprite was hidden.
 */
using UnityEngine;

public class Bonus : Entity
{
    public Bonus()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        setRenderOrder(6);
        id = 0x1000;
        layer = MapController.PHYSICS_LAYER;
    }

    public override void planMove()
    {
    }

    public override void checkCollision(bool init = false)
    {
        // Collision is an exact position match with the player, and collect ignores repeat calls
        // once the cross is inactive.
        if (m_controller.player.position.Equals(position))
        {
            collect();
        }
    }

    public void collect()
    {
        if (active)
        {
            SingletonBehaviour<AudioManager>.Instance.play("Gameplay/CollectCross", 0);
            m_renderer.gameObject.SetActive( false );
            active = false;
            m_controller.animateCrossToHud(position);
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        bool wasActive = m_renderer.gameObject.activeSelf;
        m_renderer.gameObject.SetActive( active );
        // Only the change from hidden to active restarts IDLE and takes the cross out of the
        // container, so restoring an already visible cross does nothing extra.
        if (active && !wasActive)
        {
            m_animator.Play("IDLE");
            m_controller.removeCrossFromContainer();
        }
    }
}
