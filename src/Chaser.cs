/*
 * An enemy that chases the player with a breadth-first search each turn. fillPathMap floods
 * m_nodes outward from the player's cell, writing the step count for each reachable cell and
 * leaving PATH_WALL in cells that are blocked or not reached. getDirFromNodes then steps toward
 * the neighbour with the smallest count. Missiles cannot kill it; it dies only when a HolyWater
 * player entity stands on its cell, which reports the defeat, plays the death effects and
 * completes the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chaser : Character
{
    /// <summary>
    /// Marks cells that are blocked or not reached; it also serves as the starting minimum in
    /// getDirFromNodes.
    /// </summary>
    public const int PATH_WALL = 0x7FFFFFFF;
    /// <summary>
    /// These are masks passed to isEntity. The up, left and right checks use TILE_BLOCK, while the
    /// downward check uses DOWN_TILE_BLOCK + 5, which is 549.
    /// </summary>
    public const int TILE_BLOCK = 5;
    public const int DOWN_TILE_BLOCK = 544;
    [SerializeField]
    private Transform m_draculaDeathPrefab;
    private Vector2 m_deathPosition;
    private int[,] m_nodes;

    public Chaser()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 0x400;
        patrolling = true;
        team = ENEMY;
        indestructible = true;
        m_animator.Play("idle");
        m_reverseFlip = true;
        looking = (transform.localScale.x == 1f) ? Vector2.right : Vector2.left;
        // The extra row makes indices up to level.height valid, matching fillPathMap's i <= height
        // loop and its y < height neighbour check.
        m_nodes = new int[m_map.level.height + 1, m_map.level.width];
        setRenderOrder(3);
    }

    public override void planMove()
    {
        // The flood starts at the player's cell, so each value is a distance to the player, and
        // the chaser moves toward lower values.
        fillPathMap(m_controller.player.position, m_map);
        getDirFromNodes();
        // A zero direction means no neighbour was reached; in that case the chaser skips
        // base.planMove entirely.
        if (!direction.Equals(Vector2.zero))
        {
            // When the next step is the player's cell, the chaser hits the player instead of
            // moving into that cell.
            Entity player = m_map.getEntity(MapController.ENTITY_LAYER, position + direction);
            if (player != null && (player.id & PLAYER) != 0)
            {
                setKilledPlayer();
                m_controller.player.hit();
            }
            else
            {
                base.planMove();
            }
        }
    }

    public override void checkCollision(bool init = false)
    {
        // The base check still destroys player missiles, but indestructible keeps them from
        // calling hit.
        base.checkCollision(init);
        List<Entity> players = m_map.playerEntities;
        for (int i = 0; i < players.Count; i++)
        {
            Entity player = players[i];
            // Every player entity is checked, and a HolyWater entity on the same cell ends the
            // chase.
            if (player.position.Equals(position) && player is HolyWater)
            {
                m_controller.appController.gameService.defeatDracula();
                death();
            }
        }
    }

    public override void death()
    {
        base.death();
        playFinishAnimation();
        m_controller.levelComplete();
    }

    private void playFinishAnimation()
    {
        SingletonBehaviour<AudioManager>.Instance.play("Dracula/Death", 0);
        SingletonBehaviour<AudioManager>.Instance.play("Dracula/DeathAmbient", 0);
        SingletonBehaviour<AudioManager>.Instance.play("Dracula/Rumble", 0);
        Transform tDeath = Instantiate(m_draculaDeathPrefab);
        // The death effect is placed at a fixed offset from the chaser's cell, and the chaser's
        // own sprite is hidden.
        tDeath.position = position + new Vector2(0.218f, -0.748f);
        m_renderer.enabled = false;
    }

    /// <summary>
    /// A level-by-level BFS: amount holds the size of the current ring and d its distance, so every
    /// cell queued while ring d is processed gets d + 1. A neighbour is taken only if it is still
    /// PATH_WALL (the first visit wins), is not matched by the mask on the physics layer, and is
    /// free on the entity layer. Grid bounds come from p_map, but the blocking checks use m_map.
    /// Example: origin (2,3) gets 0, its free neighbours get 1, and their free neighbours get 2.
    /// </summary>
    public void fillPathMap(Vector2 p_origin, MapController p_map)
    {
        float width = p_map.level.width;
        float height = p_map.level.height;
        int i, j;
        int d = 0;
        Vector2 nextPos = Vector2.zero;
        for (i = 0; i <= height; i++)
        {
            for (j = 0; j < width; j++)
            {
                m_nodes[i, j] = PATH_WALL;
            }
        }
        Queue<Vector2> queue = new Queue<Vector2>();
        queue.Enqueue(p_origin);
        // The origin cell is set to 0 without any checks, so the player's cell counts even though
        // the player's entity occupies it.
        m_nodes[(int)p_origin.y, (int)p_origin.x] = 0;
        int amount = queue.Count;
        while (amount > 0)
        {
            for (; amount > 0; amount--)
            {
                nextPos = queue.Dequeue();
                if (nextPos.y > 0f)
                {
                    Vector2 top = new Vector2(nextPos.x, nextPos.y - 1);
                    // The !getEntity test uses Unity's object-to-bool conversion, so a null or
                    // destroyed entity counts as free. The chaser's own cell is occupied and
                    // therefore never gets a value.
                    if (m_nodes[(int)top.y, (int)top.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, top, TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, top))
                    {
                        queue.Enqueue(top);
                        m_nodes[(int)top.y, (int)top.x] = d + 1;
                    }
                }
                if (nextPos.x < width - 1f)
                {
                    Vector2 right = new Vector2(nextPos.x + 1f, nextPos.y);
                    if (m_nodes[(int)right.y, (int)right.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, right, TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, right))
                    {
                        queue.Enqueue(right);
                        m_nodes[(int)right.y, (int)right.x] = d + 1;
                    }
                }
                if (nextPos.y < height)
                {
                    Vector2 bottom = new Vector2(nextPos.x, nextPos.y + 1);
                    if (m_nodes[(int)bottom.y, (int)bottom.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, bottom, DOWN_TILE_BLOCK + 0x0005) && !m_map.getEntity(MapController.ENTITY_LAYER, bottom))
                    {
                        queue.Enqueue(bottom);
                        m_nodes[(int)bottom.y, (int)bottom.x] = d + 1;
                    }
                }
                if (nextPos.x > 0f)
                {
                    Vector2 left = new Vector2(nextPos.x - 1, nextPos.y);
                    if (m_nodes[(int)left.y, (int)left.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, left, TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, left))
                    {
                        queue.Enqueue(left);
                        m_nodes[(int)left.y, (int)left.x] = d + 1;
                    }
                }
            }
            amount = queue.Count;
            d++;
        }
    }

    /// <summary>
    /// Checks right, then left, then the y-1 and y+1 cells. Because the comparison is a strict
    /// &lt;, the first checked wins a tie; for example, if right and left are both 3, it picks
    /// right. Only horizontal steps change looking, so the sprite keeps its sideways facing while
    /// moving vertically. If every neighbour is PATH_WALL, direction stays zero.
    /// </summary>
    public void getDirFromNodes()
    {
        int min = PATH_WALL;
        int d = 0;
        direction = Vector2.zero;
        if (position.x < m_map.level.width - 1)
        {
            d = m_nodes[(int)position.y, (int)position.x + 1];
            if (d != PATH_WALL && d < min)
            {
                looking = Vector2.right;
                direction = Vector2.right;
                min = d;
            }
        }
        if (position.x > 0f)
        {
            d = m_nodes[(int)position.y, (int)position.x - 1];
            if (d != PATH_WALL && d < min)
            {
                looking = Vector2.left;
                direction = Vector2.left;
                min = d;
            }
        }
        if (position.y > 0f)
        {
            d = m_nodes[(int)position.y - 1, (int)position.x];
            if (d != PATH_WALL && d < min)
            {
                // The y-1 neighbour is mapped to Vector2.down and the y+1 neighbour to Vector2.up.
                direction = Vector2.down;
                min = d;
            }
        }
        if (position.y < m_map.level.height)
        {
            d = m_nodes[(int)position.y + 1, (int)position.x];
            if (d != PATH_WALL && d < min)
            {
                direction = Vector2.up;
                min = d;
            }
        }
    }
}
