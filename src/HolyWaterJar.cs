/*
 * Links a jar to a switch tile and reacts only to changes in whether an entity-layer entity stands
 * on the switch. When one arrives, the jar opens once, spawns holy water at its own tile and plays
 * sounds; when the switch empties, it closes. The open flag travels through getMeta and applyMeta,
 * so undo restores the animations without spawning water or playing sounds.
 */
using UnityEngine;

/*
 *  HolyWaterJar
 * 
 *  Spawns a HolyWater when a close switch is activated
 * 
 */
public class HolyWaterJar : Entity
{
    private Vector2 m_switchPos;
    private SpriteAnimation m_switchAnimator;

    private bool m_open;

    public override void initialize( GameController p_controller, int p_layer )
    {
        base.initialize( p_controller, p_layer );

        id = 32;
        // The jar lives on the physics layer whatever layer it was created with.
        layer = MapController.PHYSICS_LAYER;
        setRenderOrder( 6 );
    }

    /// <summary>
    /// Must run before collisions are checked, since both branches play the switch animator.
    /// </summary>
    public void setSwitch( Vector2 p_pos, SpriteAnimation p_animator )
    {
        m_switchPos = p_pos;
        m_switchAnimator = p_animator;
    }

    public override void checkCollision( bool init = false )
    {
        Entity entity = m_map.getEntity( MapController.ENTITY_LAYER, m_switchPos );

        if ( null != entity )
        {
            if ( m_open == false )
            {
                // The flag means an entity staying on the switch for several turns spawns only one
                // holy water.
                m_open = true;
                m_switchAnimator.Play( "OPEN" );
                m_map.createHolyWater( position, 1 );
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Gameplay/Switch", m_controller.player.position,
                position, 3, 1.0f );
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Gameplay/DoorOpen", m_controller.player.position,
                position, 3, 1.0f );
            }
        }
        else
        {
            if ( m_open == true )
            {
                m_open = false;
                id = 32;
                m_switchAnimator.Play( "CLOSE" );
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Gameplay/Switch", m_controller.player.position,
                position, 3, 1.0f );
            }
        }
    }

    // Apply the same open animation according to the state
    public override void applyMeta( Meta p_meta )
    {
        base.applyMeta( p_meta );
        m_open = ( bool )p_meta.values[ "open" ];
        if ( m_open == true )
        {
            // Each animation is played only if it is not already running, so a restore does not
            // restart it.
            if ( !m_animator.currentAnimationName.Equals( "OPEN" ) )
            {
                m_animator.Play( "OPEN" );
            }

            if ( !m_switchAnimator.currentAnimationName.Equals( "OPEN" ) )
            {
                m_switchAnimator.Play( "OPEN" );
            }
        }
        else
        {
            if ( !m_animator.currentAnimationName.Equals( "CLOSE" ) )
            {
                m_animator.Play( "CLOSE" );
            }

            if ( !m_switchAnimator.currentAnimationName.Equals( "CLOSE" ) )
            {
                m_switchAnimator.Play( "CLOSE" );
            }
        }
    }

    // Store the open state along with the entity state
    public override Meta getMeta()
    {
        Meta l_meta = base.getMeta();
        l_meta.values.Add( "open", m_open );
        return l_meta;
    }
}
