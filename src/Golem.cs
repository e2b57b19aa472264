/*
 * Moves a statue enemy only while the player is looking away from it, and otherwise lets it fall.
 * planMove and animate apply the same facing test, and animate picks walk, blink or idle from that
 * test and the game state.
 */
using System;
using UnityEngine;

/*
 *  Golem
 * 
 *  A stone statue that reacts to the direction the player is looking in
 * 
 */
public class Golem : Character
{
    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        id = 256;
        falls = true;
        patrolling = true;
        team = ENEMY;
        looking = transform.localScale.x == 1.0f ? Vector2.right : Vector2.left;
        m_reverseFlip = true;
        // With layer 1 this gives sorting order 196.
        setRenderOrder( 4 );
        indestructible = true;
    }

    public override void planMove()
    {
        // Sharing the player's column counts as facing away whichever way the player looks, since
        // both tests use >= and <=.
        float playerX = m_controller.player.position.x;

        // Player is facing away from the enemy
        if ( ( position.x >= playerX && m_controller.player.looking.Equals( Vector2.left ) ) 
            || ( position.x <= playerX && m_controller.player.looking.Equals( Vector2.right ) ) )
        {
            killPatrol();
        }
        else if ( fallCheck() == true )
        {
            base.planMove();
        }
    }

    public override void animate()
    {
        float playerX = m_controller.player.position.x;

        // Player is facing the enemy
        bool playerFacing = !( position.x >= playerX && m_controller.player.looking.Equals( Vector2.left ) 
            || ( position.x <= playerX && m_controller.player.looking.Equals( Vector2.right ) ) );

        // During ENEMY_MOVE a golem the player is facing keeps its current animation; outside that
        // state, being faced shows blink.
        if( m_stateController.current.Equals( GameStateDefinition.ENEMY_MOVE ) )
        {
            if( playerFacing == false && !m_animator.currentAnimationName.Equals( "walk" ) )
            {
                m_animator.Play( "walk" );
            }
        }
        else if( playerFacing == true )
        {
            if( !m_animator.currentAnimationName.Equals( "blink" ) )
            {
                m_animator.Play( "blink" );
            }
        }
        else
        {
            if( !m_animator.currentAnimationName.Equals( "idle" ) )
            {
                m_animator.Play( "idle" );
            }
        }
    }
}
