/*
 * An enemy turret that fires a missile along its facing every m_shootDelay turns, backed by a
 * separate wall entity that it puts on the physics layer. setDirection sets the facing and the
 * animation suffix, and setPath derives the delay from a path's first two points. planMove counts
 * down once per call, plays the READY frames for counts 2 and 1, then fires and resets the count;
 * it relies on setPath having set m_count first. getMeta and applyMeta save and restore the
 * counter and the fired flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BulletBlock : Entity
{
    /// <summary>
    /// This entity is registered on the physics layer in initialize and again on every applyMeta,
    /// so the turret's cell also holds a solid entity.
    /// </summary>
    [SerializeField]
    private Entity m_wall;

    private string m_animSuffix;

    /// <summary>
    /// Tolerance for deciding whether the first two path points share an x or a y value.
    /// </summary>
    public float EPSILON = Mathf.Epsilon;

    private int m_shootDelay;

    private int m_count;

    /// <summary>
    /// True only for the turn in which planMove fired; it is saved in the meta.
    /// </summary>
    private bool m_fired;

    public BulletBlock()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 8;
        setRenderOrder(6);
        team = ENEMY;
        m_wall.initialize(p_controller, 0);
        m_map.addEntity(MapController.PHYSICS_LAYER, m_wall);
    }

    public override void planMove()
    {
        // Cleared at the start of each turn so the flag reflects only this turn's shot.
        m_fired = false;
        m_count--;
        // Trace with a delay of 4: the count goes to 3 (idle), 2 (READY_2), 1 (READY_1), then 0,
        // which fires and resets the count to 4.
        if (m_count == 0)
        {
            m_animator.Play(string.Format("SHOOT_{0}", m_animSuffix));
            m_count = m_shootDelay;
            Missile missile = m_map.createMissile(1, position, direction, ENEMY);
            // The new missile plans its first move at once, in the same turn it is created.
            missile.planMove();
            m_fired = true;
            SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Skull/Shoot", m_controller.player.position, position, 4, 0.5f);
        }
        else if (m_count < 3)
        {
            m_animator.Play(string.Format("READY_{0}_{1}", m_count, m_animSuffix));
        }
        else if (!m_animator.currentAnimationName.Equals(string.Format("IDLE_{0}", m_animSuffix)))
        {
            m_animator.Play(string.Format("IDLE_{0}", m_animSuffix));
        }
    }

    /// <summary>
    /// Codes 0 to 3 map to up, right, down and left. Vertical facings use the U_D animation set and
    /// horizontal ones R_L. Any other code leaves the facing unchanged and replays idle with the
    /// previous suffix.
    /// </summary>
    public void setDirection(int l_direction)
    {
        switch (l_direction)
        {
            case 1:
                looking = Vector2.right;
                direction = Vector2.right;
                m_animSuffix = "R_L";
                break;
            case 2:
                looking = Vector2.down;
                direction = Vector2.down;
                m_animSuffix = "U_D";
                break;
            case 3:
                looking = Vector2.left;
                direction = Vector2.left;
                m_animSuffix = "R_L";
                break;
            case 0:
                looking = Vector2.up;
                direction = Vector2.up;
                m_animSuffix = "U_D";
                break;
        }
        m_animator.Play(string.Format("IDLE_{0}", m_animSuffix));
    }

    /// <summary>
    /// The delay is the distance between the first two points along their shared axis; for example,
    /// (3,2) and (3,7) give 5. A null or single-point path gives 1, which makes the turret fire
    /// every turn. When the first two points differ on both axes, the previous delay is kept.
    /// </summary>
    public static void setPath( BulletBlock instance, List<Vector2> p_bulletPath )
    {
        if( p_bulletPath != null && p_bulletPath.Count > 1 )
        {
            if( Math.Abs( p_bulletPath[0].x - p_bulletPath[1].x ) < instance.EPSILON )
            {
                // The difference is truncated to int before Mathf.Abs is applied.
                instance.m_shootDelay = Mathf.Abs( (int)( p_bulletPath[0].y - p_bulletPath[1].y ) );
            }
            else if( Math.Abs( p_bulletPath[0].y - p_bulletPath[1].y ) < instance.EPSILON )
            {
                instance.m_shootDelay = Mathf.Abs( (int)( p_bulletPath[0].x - p_bulletPath[1].x ) );
            }
        }
        else
        {
            instance.m_shootDelay = 1;
        }
        instance.m_count = instance.m_shootDelay;
    }

    /// <summary>
    /// Only facing right mirrors the sprite (x scale -1); left, down and up all use the normal
    /// scale.
    /// </summary>
    public override void render()
    {
        if (direction.Equals(Vector2.right))
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else if (direction.Equals(Vector2.left) || direction.Equals(Vector2.down))
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (direction.Equals(Vector2.up))
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        base.render();
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        m_count = (int)p_meta.values["count"];
        m_fired = (bool)p_meta.values["fired"];
        // Rebuilds the countdown animation from the restored count in the same way planMove does,
        // so a restored turret shows the right READY or IDLE frame.
        if (m_count < 3)
        {
            m_animator.Play(string.Format("READY_{0}_{1}", m_count, m_animSuffix));
        }
        else if (!m_animator.currentAnimationName.Equals(string.Format("IDLE_{0}", m_animSuffix)))
        {
            m_animator.Play(string.Format("IDLE_{0}", m_animSuffix));
        }
        m_map.addEntity(MapController.PHYSICS_LAYER, m_wall);
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        // The keys "count" and "fired" must match the ones applyMeta reads, which casts them back
        // to int and bool.
        meta.values.Add("count", m_count);
        meta.values.Add("fired", m_fired);
        return meta;
    }
}
