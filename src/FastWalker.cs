/*
 * Drives an enemy that covers two tiles per turn and drags a fading trail of ghost sprites behind
 * it. Each turn starts at checkCollision, which records the turn's starting position and facing
 * and zeroes the step counter; planMove is then expected to run twice, and the second call checks
 * collisions mid-turn first. move glides faster when the turn covered two tiles, and render flips
 * the sprite from the recorded facing rather than the live one, so the flip waits for that
 * bookkeeping.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 *  FastWalker
 * 
 *  An enemy that walks two steps per turn
 * 
 */
public class FastWalker : Character
{
    /// <summary>
    /// Trail sprites, index 0 nearest the walker; setupGhosts fades and layers them, and animate
    /// shifts them along every frame.
    /// </summary>
    [SerializeField] private List<Transform> m_ghosts;

    private Vector2 previousPosition;
    private Vector2 previousLooking;
    private int steps;

    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        id = 16;
        falls = true;
        patrolling = true;
        team = ENEMY;
        m_renderer.sortingOrder = 204;
        doubleMove = true;
        m_reverseFlip = true;
        Vector3 l_currentScale = transform.localScale;
        // Facing is taken from the prefab's x scale: exactly 1 means right, anything else means
        // left.
        Vector2 l_startingLook = l_currentScale.x == 1.0f ? Vector2.right : Vector2.left;
        direction = l_startingLook;
        looking = l_startingLook;
        previousLooking = looking;
        previousPosition = position;
        setupGhosts();
    }

    private void setupGhosts()
    {
        float alpha = 1.0f;
        // Alpha drops evenly and never reaches zero: with three ghosts the step is 0.25, giving
        // 0.75, 0.5 and 0.25 from front to back.
        float alphaStep = alpha / ( m_ghosts.Count + 1 );
        for( int i = 0; i < m_ghosts.Count; ++i )
        {
            Transform ghost = m_ghosts[i];
            SpriteRenderer renderer = ghost.GetComponent<SpriteRenderer>();
            alpha -= alphaStep;
            renderer.color = new Color( 1.0f, 1.0f, 1.0f, alpha );
            // Gives orders 203, 202, 201 and so on, all below the walker's 204, so nearer ghosts
            // draw over farther ones.
            renderer.sortingOrder = ( 200 + 4 - 1 ) - i;
            // Reparenting detaches the ghosts from the walker's transform so they stay where
            // animate places them instead of moving with it.
            ghost.SetParent( transform.parent );
        }
    }

    public override void checkCollision( bool init = false )
    {
        base.checkCollision( init );
        previousPosition = position;
        previousLooking = looking;
        steps = 0;
    }

    public override void planMove()
    {
        // Second call of the turn; the first call goes straight to the patrol step.
        if( steps == 1 )
        {
            // Do not take the second step while falling
            if( falls == true )
            {
                if( m_map.canFall( position, false ) == true )
                {
                    return;
                }
            }

            // If the first step left x unchanged, the new facing is copied now so render flips
            // before the turn ends.
            if( previousPosition.x == position.x )
            {
                if( previousLooking != looking )
                {
                    previousLooking = looking;
                }
            }

            // Collisions are checked between the two steps, so a hit after the first step can stop
            // the second.
            base.checkCollision();

            if( !active )
            {
                return;
            }
        }

        killPatrol();
        steps++;
    }

    public override void move()
    {
        // Tiles covered horizontally since the turn began: from x 3 to x 5 gives 2, and at 2/3 per
        // call both tiles take three calls, the same as one tile at 1/3.
        int l_diffX = Mathf.Abs( (int)position.x - (int)previousPosition.x );
        if( l_diffX == 2 )
        {
            transform.position = Vector3.MoveTowards( transform.position,
                m_targetPoint, 2.0f / 3.0f );
        }
        else
        {
            transform.position = Vector3.MoveTowards( transform.position,
                m_targetPoint, 1.0f / 3.0f );
        }
    }

    // Play death animation
    public override void death()
    {
        base.death();

        for( int i = 0; i < m_ghosts.Count; ++i )
        {
            m_ghosts[i].gameObject.SetActive( false );
        }

        m_animator.Play( "DEATH" );
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Werewolf/Death", m_controller.player.position,
                position, 5, 1.0f );
    }

    // Play animation based on current action
    public override void animate()
    {
        if( !active )
        {
            return;
        }

        // Set ghosts
        Transform l_followingGhost = null;
        Transform l_targetGhost = null;
        // Walks from the back so each ghost copies its neighbour before that neighbour is
        // overwritten, leaving every ghost one frame behind the one in front.
        for( int i = m_ghosts.Count - 1; i > 0; --i )
        {
            l_followingGhost = m_ghosts[i];
            l_targetGhost = m_ghosts[i - 1];
            l_followingGhost.position = l_targetGhost.position;
            l_followingGhost.localScale = l_targetGhost.localScale;
            SpriteAnimation l_ghostAnimation = l_followingGhost.GetComponent<SpriteAnimation>();
            SpriteAnimation l_targetAnimation = l_targetGhost.GetComponent<SpriteAnimation>();
            if( !l_ghostAnimation.currentAnimationName.Equals( l_targetAnimation.currentAnimationName ) )
            {
                l_ghostAnimation.Play( l_targetAnimation.currentAnimationName );
            }
        }

        // Last ghost follows character
        l_followingGhost = m_ghosts[0];
        // The front ghost follows the walker's first child transform but takes the walker's own
        // scale so it flips with it.
        l_targetGhost = transform.GetChild( 0 );
        l_followingGhost.position = l_targetGhost.position;
        l_followingGhost.localScale = transform.localScale;
        SpriteAnimation l_lastGhostAnimation = l_followingGhost.GetComponent<SpriteAnimation>();
        if( !l_lastGhostAnimation.currentAnimationName.Equals( m_animator.currentAnimationName ) )
        {
            l_lastGhostAnimation.Play( m_animator.currentAnimationName );
        }


        // Priority is death dive, then falling when not grounded, then walking during ENEMY_MOVE,
        // otherwise idle; an animation restarts only when it changes.
        if( deathDiving == true )
        {
            if( !m_animator.currentAnimationName.Equals( "DEATH_DIVE" ) )
            {
                m_animator.Play( "DEATH_DIVE" );
            }
        }
        else if( !m_map.grounded( position, false ) )
        {
            if( !m_animator.currentAnimationName.Equals( "FALL" ) )
            {
                m_animator.Play( "FALL" );
            }
        }
        else if( m_stateController.current.Equals( GameStateDefinition.ENEMY_MOVE ) )
        {
            if( !m_animator.currentAnimationName.Equals( "MOVE" ) )
            {
                m_animator.Play( "MOVE" );
            }
        }
        else
        {
            if( !m_animator.currentAnimationName.Equals( "IDLE" ) )
            {
                m_animator.Play( "IDLE" );
            }
        }
    }

    // Apply flip of the character based on looking direction
    public override void render()
    {
        // A facing other than exactly left or right leaves the scale untouched.
        if( previousLooking.Equals( Vector2.right ) )
        {
            transform.localScale = ( m_reverseFlip == true )
                ? new Vector3( -1.0f, 1.0f, 1.0f )
                : Vector3.one;
        }
        else if( previousLooking.Equals( Vector2.left ) )
        {
            transform.localScale = ( m_reverseFlip == true )
                ? Vector3.one
                : new Vector3( -1.0f, 1.0f, 1.0f );
        }

        if( !killedPlayer.Equals( Vector2.zero ) )
        {
            killedPlayerOffset();
        }
    }
}
