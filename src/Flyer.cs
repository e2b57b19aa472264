/*
 * Moves a path-following flying enemy one tile per turn in the direction findPathDirection picks.
 * If the next tile in its layer holds the player, it records the kill direction and hits the
 * player instead of moving; otherwise it steps only when the map allows the move.
 */
using UnityEngine;

public class Flyer : PathCharacter
{
    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        id = 32;
        team = ENEMY;
        m_reverseFlip = true;
        m_renderer.sortingOrder = 204 - 5;
    }

    public override void setNodes( System.Collections.Generic.List<Vector2> p_path )
    {
        base.setNodes( p_path );

        // Faces the second path node, so the path needs at least two nodes.
        looking = m_path[1].x > position.x ? Vector2.right : Vector2.left;
    }

    public override void planMove()
    {
        findPathDirection();
        Entity entity = m_map.getEntity( layer, position + direction );
        if( entity != null && ( entity.id & PLAYER ) != 0 )
        {
            setKilledPlayer();
            m_controller.player.hit();
        }
        else if ( m_map.canMove( this, direction ) )
        {
            step( direction );
        }
    }

    public override void death()
    {
        base.death();

        m_animator.Play( "DEATH" );
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Bat/Death", m_controller.player.position,
                position, 6, 1.0f );
    }

    public override void animate()
    {
        // An inactive flyer keeps whatever animation it had, such as DEATH.
        if (!active) {
            return;
        }

        if( !m_animator.currentAnimationName.Equals( "IDLE" ) )
        {
            m_animator.Play( "IDLE" );
        }
    }
}
