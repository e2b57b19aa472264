/*
 * A falling, indestructible block on the player's team. Each turn it runs fallCheck before the
 * base move, and any enemy missile that reaches its cell is destroyed without harming the crate.
 */
using UnityEngine;

public class Crate : Entity
{
    public Crate()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 2;
        falls = true;
        team = PLAYER;
        indestructible = true;
        setRenderOrder(1);
    }

    public override void planMove()
    {
        fallCheck();
        base.planMove();
    }

    public override void checkCollision(bool init = false)
    {
        // hasEntity guards the lookup, so getEntity runs only when a missile is in the cell.
        if (m_map.hasEntity(MapController.ENEMY_MISSILE_LAYER, position))
        {
            Entity missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position);
            missile.death();
        }
    }
}
