/*
 * Drops a projectile one tile per turn by changing its position directly, without registering the
 * move in the map. It splashes when a physics-layer entity or an enemy-flagged entity is directly
 * below, and if a Chaser shares its tile at collision time it splashes and hits that Chaser.
 */
using UnityEngine;

/*
 *  HolyWater
 * 
 *  Falling projectile that kills chasers
 * 
 */
public class HolyWater : Entity
{
    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        id = 1 << 12;
        setRenderOrder( 2 );
        m_animator.Play( "idle" );
    }

    public override void checkCollision( bool init = false )
    {
        Entity entity = m_map.getEntity( MapController.ENTITY_LAYER, position );
        if( entity && entity is Chaser )
        {
            death();
            ( ( Character )entity ).hit();
        }
    }

    public override void planMove()
    {
        direction = Vector2.down;
        Entity wall = m_map.getEntity( MapController.PHYSICS_LAYER, position + Vector2.down );
        if( wall != null )
        {
            death();
            return;
        }

        Entity entity = m_map.getEntity( MapController.ENTITY_LAYER, position + Vector2.down );
        if( entity != null )
        {
            if( ( entity.id & ENEMY ) != 0 )
            {
                death();
                return;
            }
        }

        position += direction;
    }

    public override void death()
    {
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Gameplay/Splash", m_controller.player.position,
                position, 2, 1.0f );
        // Sorting order 1000 lifts the splash above the other sprites set up in these files.
        m_renderer.sortingOrder = 1000;
        m_animator.Play( "splash" );
        active = false;
    }
}
