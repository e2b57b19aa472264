/*
 * Base class for moving actors that have a team, a facing and a death-dive state. checkCollision
 * looks for a missile of the opposing team in the character's cell, destroys it and calls hit
 * unless the character is indestructible. hit either starts a death dive, taking the character off
 * its map layer while it falls, or calls death. killPatrol is the walk-and-turn routine that
 * subclasses call from planMove, and getMeta and applyMeta carry deathDiving through saved state.
 */
using UnityEngine;

public class Character : Entity
{
    /// <summary>
    /// Static walk phases shared by all characters; Level.decode sets them from each level's data.
    /// </summary>
    public static int playerWalkPhase;
    public static int enemyWalkPhase;
    /// <summary>
    /// When true, render swaps the mirroring so that x scale -1 means looking right.
    /// </summary>
    protected bool m_reverseFlip;

    public bool deathDiving { get; set; }

    public Character()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        deathDiving = false;
    }

    public override void checkCollision(bool init = false)
    {
        if (!deathDiving && active)
        {
            if (team == ENEMY)
            {
                Missile missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position) as Missile;
                if (null != missile)
                {
                    missile.death();
                    if (!indestructible)
                    {
                        hit();
                    }
                }
            }
            else if (team == PLAYER)
            {
                Missile missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position) as Missile;
                if (null != missile)
                {
                    missile.death();
                    if (!indestructible)
                    {
                        hit();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each call steps one cell down while the map allows a death dive, and calls death once it no
    /// longer does.
    /// </summary>
    public virtual void deathDive()
    {
        if (m_map.canDeathDive(position))
        {
            direction = Vector2.down;
            position += Vector2.down;
            return;
        }
        death();
    }

    public virtual void hit()
    {
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
        // A character that falls and is able to fall is removed from its layer and dives instead
        // of dying at once; killPatrol then calls deathDive each turn.
        if (falls && m_map.canFall(position, false))
        {
            deathDiving = true;
            m_map.removeEntity(layer, this);
            return;
        }
        death();
    }

    public override void death()
    {
        active = false;
        // The character is removed only if the layer's cell still holds it, so another entity that
        // has moved into that cell is not removed.
        if (m_map.getEntity(layer, position) == this)
        {
            m_map.removeEntity(layer, this);
        }
    }

    public override void render()
    {
        // Any other facing, such as up or down, keeps the current scale.
        if (looking.Equals(Vector2.right))
        {
            transform.localScale = (m_reverseFlip ? new Vector3(-1f, 1f, 1f) : Vector3.one);
        }
        else if (looking.Equals(Vector2.left))
        {
            transform.localScale = (m_reverseFlip ? Vector3.one : new Vector3(-1f, 1f, 1f));
        }
        base.render();
    }

    /// <summary>
    /// Order of checks: an ongoing death dive comes first. Then, unless fallCheck returns true, the
    /// character attacks a player-flagged entity in the cell it faces, walks forward if it can, or
    /// stops and turns around. When fallCheck returns true, only base.planMove runs.
    /// </summary>
    public virtual void killPatrol()
    {
        if (deathDiving)
        {
            deathDive();
            return;
        }
        if (!falls || !fallCheck())
        {
            Entity player = m_map.getEntity(MapController.ENTITY_LAYER, position + looking);
            if ( null != player && (player.id & PLAYER) != 0 )
            {
                setKilledPlayer();
                m_controller.player.hit();
                // After hitting the player, the attacker stays where it is for this turn.
                direction = Vector2.zero;
            }
            else
            {
                if (m_map.canMove(this, looking))
                {
                    direction = looking;
                }
                else
                {
                    direction = Vector2.zero;
                    // Any facing other than right becomes right, so a character looking up or down
                    // turns to face right.
                    looking = ((looking.Equals(Vector2.right) ? Vector2.left : Vector2.right));
                }
                base.planMove();
            }
        }
        else
        {
            base.planMove();
        }
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.deathDiving = deathDiving;
        return meta;
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        deathDiving = p_meta.deathDiving;
        // A character restored mid-dive is taken off its layer again, matching what hit did.
        if (deathDiving)
        {
            m_map.removeEntity(layer, this);
        }
    }
}
