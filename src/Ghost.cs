/*
 * Moves a path-following enemy that passes through everything: it is kept out of the map's grid,
 * so its step only changes its own position and no wall check is made. Because it is absent from
 * its layer, a lookup at its own tile finds the player if the player stands there, which is how
 * checkCollision hits it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ghost : PathCharacter
{
    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        team = ENEMY;
        m_reverseFlip = true;
        m_renderer.sortingOrder = 204 - 5;
    }

    // Do not check for collision against the walls
    public override void setNodes( System.Collections.Generic.List<Vector2> p_path )
    {
        base.setNodes( p_path );

        looking = m_path[1].x > position.x ? Vector2.right : Vector2.left;
        // Removal keeps other entities from seeing the ghost or being blocked by it.
        m_map.removeEntity( layer, this );
    }

    // Game over occurs if already there
    public override void checkCollision( bool init = false )
    {
        Entity entity = m_map.getEntity( layer, position );
        if( entity != null && ( entity.id & PLAYER ) != 0 )
        {
            m_controller.player.hit();
        }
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
        else
        {
            step( direction );
        }
    }

    public override void step( Vector2 p_direction )
    {
        position += p_direction;
    }

    public override void animate()
    {
        if( !m_animator.currentAnimationName.Equals( "IDLE" ) )
        {
            m_animator.Play( "IDLE" );
        }
    }

    // This is an edge case (Leaving an undo state where an active ghost collides with something)
    public override void applyMeta( Meta p_meta )
    {
        base.applyMeta( p_meta );

        // The inherited applyMeta re-adds an active entity to the map, so it is removed again
        // here.
        m_map.removeEntity( layer, this );
    }
}
