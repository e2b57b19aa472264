/*
 * Drives an enemy that patrols through Character.killPatrol and eats the physics tile under it
 * when it dies. death plays the sound and animation and moves the walker one unit down. If a
 * ground entity is there, applyAcid erases it and spawns an AcidTile whose edge overlays mark the
 * neighbours that carry the WALL bit. animate picks one animation per call by priority, and
 * applyMeta destroys the spawned tile when a restored state is active again.
 */
using UnityEngine;

public class AcidWalker : Character
{
    public Transform acidTilePrefab;
    private Transform m_acidTile;

    public AcidWalker()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 0x200;
        falls = true;
        patrolling = true;
        team = ENEMY;
        // The starting facing comes from the prefab's x scale: exactly 1 means right, and any
        // other value, such as -1, means left.
        looking = (transform.localScale.x == 1f) ? Vector2.right : Vector2.left;
        // With m_reverseFlip set, Character.render uses x scale -1 for looking right and 1 for
        // looking left.
        m_reverseFlip = true;
        setRenderOrder(4);
    }

    public override void planMove()
    {
        killPatrol();
    }

    public override void death()
    {
        base.death();
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("AcidWalker/Death", m_controller.player.position, position, 0, 1f);
        m_animator.Play("death");
        // The walker's own position is shifted one unit down before the ground lookup, so the acid
        // targets that lower cell and the walker stays moved there.
        position += Vector2.down;
        // At y 0 or below, no acid is applied.
        if (position.y > 0f)
        {
            Entity ground = m_map.getEntity(MapController.PHYSICS_LAYER, position);
            if (ground != null)
            {
                applyAcid(position);
            }
        }
    }

    /// <summary>
    /// Erases the physics entity at p_position and puts a new acid tile in its place; it does
    /// nothing when that cell is empty. m_acidTile holds only the most recently spawned tile.
    /// </summary>
    public void applyAcid(Vector2 p_position)
    {
        Entity ground = m_map.getEntity(MapController.PHYSICS_LAYER, p_position);
        if (ground != null)
        {
            ground.erase();
            m_acidTile = Instantiate(acidTilePrefab);
            m_acidTile.position = p_position;
            AcidTile acidTile = m_acidTile.GetComponent<AcidTile>();
            // playAcidDrip must run before the neighbour checks because it hides all four
            // overlays; if it ran afterwards, it would hide the edges just enabled.
            acidTile.playAcidDrip();
            Entity topEntity = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.up);
            Entity bottomEntity = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.down);
            Entity rightEntity = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.right);
            Entity leftEntity = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.left);
            // An overlay is shown only when the neighbour exists and its id has the WALL bit set;
            // an empty neighbour cell leaves that edge hidden.
            if (topEntity != null && (topEntity.id & WALL) != 0)
            {
                acidTile.topTile.SetActive(true);
            }
            if (bottomEntity != null && (bottomEntity.id & WALL) != 0)
            {
                acidTile.bottomTile.SetActive(true);
            }
            if (rightEntity != null && (rightEntity.id & WALL) != 0)
            {
                acidTile.rightTile.SetActive(true);
            }
            if (leftEntity != null && (leftEntity.id & WALL) != 0)
            {
                acidTile.leftTile.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Priority order: death dive, then not grounded ("FALL"), then the enemy-move state ("walk"),
    /// then able to fall while above y 1 ("fall"), and otherwise "idle". Each branch calls Play
    /// only when a different animation is running, so a running loop is not restarted every call.
    /// </summary>
    public override void animate()
    {
        if (!active)
        {
            return;
        }
        if (deathDiving)
        {
            if (!m_animator.currentAnimationName.Equals("deathDive"))
            {
                m_animator.Play("deathDive");
            }
        }
        else if (!m_map.grounded(position, false))
        {
            if (!m_animator.currentAnimationName.Equals("FALL"))
            {
                m_animator.Play("FALL");
            }
        }
        else if (m_stateController.current.Equals(GameStateDefinition.ENEMY_MOVE))
        {
            if (!m_animator.currentAnimationName.Equals("walk"))
            {
                m_animator.Play("walk");
            }
        }
        else if (position.y > 1f && m_map.canFall(position, false))
        {
            if (!m_animator.currentAnimationName.Equals("fall"))
            {
                m_animator.Play("fall");
            }
        }
        else if (!m_animator.currentAnimationName.Equals("idle"))
        {
            m_animator.Play("idle");
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        // Restoring an active walker removes the acid tile spawned at its death. Only the tile
        // held in m_acidTile is destroyed.
        if (active && m_acidTile != null)
        {
            Destroy(m_acidTile.gameObject);
        }
    }
}
