/*
 * Holds a level's grid state as four position-keyed dictionaries, one per layer, plus lists of
 * player-side entities, enemy-side entities and all entities. initialize decodes the level JSON
 * and builds entities from prefabs through createLevel, which then attaches node paths and switch
 * connections and configures tiled walls. Movement queries such as canMove and grounded read the
 * physics and entity layers, while move, addEntity and removeEntity keep the dictionaries in step
 * with entity positions. createUndoPoint pushes a snapshot of every entity's meta onto a stack,
 * and undo restores it and discards entities created after that snapshot.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class MapController : MonoBehaviour
{
    [SerializeField]
    public Transform m_stakePrefab;

    [SerializeField]
    public Transform m_fireballPrefab;

    [SerializeField]
    public Transform m_stakeEffectPrefab;

    /// <summary>
    /// Indices into m_map. Level data layers sit one above these, because createLevel subtracts one
    /// for its background layer and createEntity adds it back to find the prefab folder.
    /// </summary>
    public const int PHYSICS_LAYER = 0;
    public const int ENTITY_LAYER = 1;
    public const int PLAYER_MISSILE_LAYER = 2;
    public const int ENEMY_MISSILE_LAYER = 3;

    /// <summary>
    /// Set by initialize. It supplies the level JSON, the player, camera bounds, turn frames and
    /// screen shake.
    /// </summary>
    private GameController m_controller;

    /// <summary>
    /// Decoded level data. Its width and height also define the bounds used by inBounds.
    /// </summary>
    private Level m_level;
    public Level level { get { return m_level; } }

    /// <summary>
    /// serializable map of the entities in the game
    /// 0 - physics - walls, road, movable
    /// 1 - mobile entities - walkers, flyers, crawlers, ghosts
    /// 2 - player projectiles
    /// 3 - enemy projectiles
    /// </summary>
    private List<Dictionary<Vector2, Entity>> m_map;

    /// <summary>
    /// Serialized backups of the levels
    /// will be imported when trying to undo
    /// </summary>
    private Stack<LevelBackup> m_backups;

    /// <summary>
    /// Player-side entities: stakes, exits, bonuses, crates, trap doors, portcullises, holy water
    /// jars, signs and holy water spawned later. undo removes entries created after the restored
    /// snapshot.
    /// </summary>
    [HideInInspector]
    public List<Entity> playerEntities;
    /// <summary>
    /// Enemy-side entities: the walker kinds, ghosts, flyers, bullet blocks, chasers, golems and
    /// fireballs.
    /// </summary>
    [HideInInspector]
    public List<Entity> enemyEntities;
    [HideInInspector]
    public List<Entity> secondMove;
    /// <summary>
    /// Every created entity, in creation order. undo depends on that order: indices below the
    /// snapshot's count are restored and the rest are discarded.
    /// </summary>
    private List<Entity> m_entities;

    /// <summary>
    /// Walkers and holy water spawned during a collision pass wait here. entityCollisionCheck
    /// merges them into the team lists only after its loop, so the lists are not changed while
    /// being iterated.
    /// </summary>
    private List<Entity> m_enemiesToAdd;
    private List<Entity> m_playersToAdd;

    public void initialize(GameController p_controller)
    {
        m_controller = p_controller;

        m_backups = new Stack<LevelBackup>();

        playerEntities = new List<Entity>();
        enemyEntities = new List<Entity>();
        m_enemiesToAdd = new List<Entity>();
        m_playersToAdd = new List<Entity>();
        m_entities = new List<Entity>();

        // One dictionary per layer constant, indices 0 to 3. All lookups index this list directly,
        // so a layer outside that range throws.
        m_map = new List<Dictionary<Vector2, Entity>>();
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_map.Add(new Dictionary<Vector2, Entity>());
        m_map.Add(new Dictionary<Vector2, Entity>());

        m_level = new Level();
        // The collections and layer dictionaries above must exist before createLevel runs, because
        // it fills them.
        m_level.decode(m_controller.levelJson.text);

        createLevel(m_level);
    }


    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made through it change the map.
    /// </summary>
    public Dictionary<Vector2, Entity> getLayer(int p_layer)
    {
        return m_map[p_layer];
    }

    /// <summary>
    /// Number of snapshots undo can still restore.
    /// </summary>
    public int getUndoCount()
    {
        return m_backups.Count;
    }

    public bool hasEntity(int p_layer, Vector2 p_position)
    {
        return m_map[p_layer].ContainsKey(p_position);
    }

    public bool isEntity(int p_layer, Vector2 p_position, int p_id)
    {
        // Ids are bit flags, so this is true when any bit of p_id is set on the occupant. For
        // example, p_id = Level.WALL | Level.ROAD matches either a wall or a road.
        return getEntity(p_layer, p_position) != null && (getEntity(p_layer, p_position).id & p_id) != 0;
    }

    public Entity getEntity(int p_layer, Vector2 p_position)
    {
        if (hasEntity(p_layer, p_position))
        {
            return m_map[p_layer][p_position];
        }
        return null;
    }

    public Entity getEnemyEntity(Vector2 p_position)
    {
        // Linear search that returns the first enemy-list entry at that position, fireballs
        // included, or null.
        return enemyEntities.Find(x => x.position == p_position);
    }

    public bool inBounds(Vector2 l_position)
    {
        // For whole-number cells, x runs from 0 to width-1 and y from 1 to height. This matches
        // createLevel, which places data row r at y = height - r.
        return l_position.x < m_level.width && l_position.x > -1f && l_position.y < m_level.height + 1 && l_position.y > 0f;
    }

    /// <summary>
    /// Each axis direction has its own rule. A destination outside the bounds, or any direction
    /// other than the four unit vectors, returns false.
    /// </summary>
    public bool canMove(Entity p_entity, Vector2 p_direction)
    {
        int l_id = p_entity.id;
        Vector2 l_current = p_entity.position;

        if (!inBounds(l_current + p_direction))
        {
            return false;
        }
        Dictionary<Vector2, Entity> l_physics = m_map[MapController.PHYSICS_LAYER];
        Dictionary<Vector2, Entity> l_entities = m_map[MapController.ENTITY_LAYER];
        // Upward needs the cell above to be free of entities and walls. An entity that falls also
        // needs something to push from: a wall, road, ladder or movable tile below, an entity
        // below, or a ladder in its own cell.
        if (p_direction.Equals(Vector2.up))
        {
            Vector2 l_desitination = l_current + Vector2.up;
            Vector2 l_desitinationUnder = l_current + Vector2.down;

            bool l_occupied = l_entities.ContainsKey(l_desitination);
            bool l_wall = l_physics.ContainsKey(l_desitination) && (l_physics[l_current + Vector2.up].id & Level.WALL) != 0;
            bool l_underWalkble = l_physics.ContainsKey(l_desitinationUnder) && (l_physics[l_current + Vector2.down].id & (Level.WALL | Level.ROAD | Level.LADDER | Level.MOVABLE)) != 0;
            bool l_occupiedUnder = l_entities.ContainsKey(l_desitinationUnder);
            bool l_ladder = l_physics.ContainsKey(l_current) && (l_physics[l_current].id & Level.LADDER) != 0;

            return !l_occupied && !l_wall && (!p_entity.falls || l_underWalkble || l_occupiedUnder || l_ladder);
        }
        else if (p_direction.Equals(Vector2.right))
        {
            Vector2 l_next = l_current + Vector2.right;

            Vector2 l_skip = l_current + Vector2.right * 2;

            bool l_wall = l_physics.ContainsKey(l_next) && (l_physics[l_next].id & Level.WALL) != 0;

            bool l_occupied = l_entities.ContainsKey(l_next);

            bool l_missile = l_physics.ContainsKey(l_next) && (l_physics[l_next].id & Level.MISSILE) != 0;

            bool l_skipInBounds = inBounds(l_skip);

            // An id with either of the two lowest bits set is also blocked when the next tile
            // carries MISSILE and an in-bounds cell two steps away holds an entity.
            bool l_isPlayerEntity = (l_id & 3) != 0;

            bool l_isReceiver = l_entities.ContainsKey(l_skip);

            return !l_wall && !l_occupied && (!p_entity.patrolling || !l_missile) && !(l_skipInBounds && l_isPlayerEntity && l_missile && l_isReceiver);
        }
        else if (p_direction.Equals(Vector2.left))
        {
            Vector2 l_next = l_current + Vector2.left;
            Vector2 l_skip = l_current + Vector2.left * 2;

            bool l_wall = l_physics.ContainsKey(l_next) && (l_physics[l_current + Vector2.left].id & Level.WALL) != 0;

            bool l_occupied = l_entities.ContainsKey(l_next);

            bool l_missile = l_physics.ContainsKey(l_next) && (l_physics[l_next].id & Level.MISSILE) != 0;

            bool l_skipInBounds = inBounds(l_skip);

            bool l_isPlayerEntity = (l_id & 3) != 0;

            bool l_isReceiver = l_entities.ContainsKey(l_skip);

            return !l_wall && !l_occupied && (!p_entity.patrolling || !l_missile) && !(l_skipInBounds && l_isPlayerEntity && l_missile && l_isReceiver);
        }
        else if (p_direction.Equals(Vector2.down))
        {
            Vector2 l_desitination = l_current + Vector2.down;

            // Going down, a ladder below does not block, but a wall, road or movable tile does, as
            // does an entity in that cell.
            bool l_wall = l_physics.ContainsKey(l_desitination) && (l_physics[l_desitination].id & (Level.WALL | Level.ROAD | Level.MOVABLE)) != 0;

            bool l_occupied = l_entities.ContainsKey(l_desitination);

            return !l_wall && !l_occupied;
        }
        return false;
    }

    /// <summary>
    /// Inverse of grounded. With p_canClimb true, a ladder in the entity's own cell counts as
    /// support.
    /// </summary>
    public bool canFall(Vector2 p_position, bool p_canClimb = false)
    {
        return !grounded(p_position, p_canClimb);
    }

    /// <summary>
    /// Same test as canFall without the ladder option, so standing in a ladder does not prevent the
    /// dive.
    /// </summary>
    public bool canDeathDive(Vector2 p_position)
    {
        return !grounded(p_position);
    }

    public bool grounded(Vector2 p_position, bool p_canClimb = false)
    {
        // Unlike canMove downward, a ladder directly below counts as solid footing here.
        bool l_hardWall = containsObject(PHYSICS_LAYER, p_position + Vector2.down, Level.WALL | Level.LADDER | Level.ROAD | Level.MOVABLE);
        bool l_entityBelow = hasEntity(ENTITY_LAYER, p_position + Vector2.down);
        bool l_canClimb = p_canClimb && containsObject(PHYSICS_LAYER, p_position, Level.LADDER);
        return l_hardWall || l_entityBelow || l_canClimb;
    }

    public bool climbing(Vector2 p_position)
    {
        return containsObject(PHYSICS_LAYER, p_position, Level.LADDER);
    }

    public bool containsObject(int p_layer, Vector2 p_position, int p_objectIds)
    {
        // Bit test like isEntity, but reads the dictionary directly and accepts several ids at
        // once.
        return m_map[p_layer].ContainsKey(p_position) && (m_map[p_layer][p_position].id & p_objectIds) != 0;
    }

    /// <summary>
    /// Only two combinations create a missile: team 1 with id 1 makes a stake on the player missile
    /// layer, and team 2 with id 1 makes a fireball on the enemy missile layer.
    /// </summary>
    public Missile createMissile(int p_id, Vector2 p_position, Vector2 p_looking, int p_team)
    {
        Missile l_missile = null;
        if (p_team == 1)
        {
            switch (p_id)
            {
                case 1:
                    // The stake effect plays only when the player has footing and is not on a
                    // ladder. The effect object is destroyed 0.46662 seconds later.
                    if (grounded(m_controller.player.position) && !climbing(m_controller.player.position))
                    {
                        Transform l_eff = Instantiate(m_stakeEffectPrefab);
                        l_eff.position = m_controller.player.effectTarget.position;
                        Destroy(l_eff.gameObject, 0.46662f);
                    }
                    Transform l_stake = Instantiate(m_stakePrefab);
                    l_stake.position = p_position;
                    l_stake.SetParent(transform);
                    l_stake.name = "Stake";
                    l_missile = l_stake.GetComponent<Missile>();
                    l_missile.team = Entity.PLAYER;
                    l_missile.initialize(m_controller, MapController.PLAYER_MISSILE_LAYER);
                    l_missile.id = p_id;
                    l_missile.looking = l_missile.direction = p_looking;
                    l_missile.applyLooking();
                    // Dictionary.Add throws if this layer already holds a missile at the spawn
                    // cell.
                    m_map[MapController.PLAYER_MISSILE_LAYER].Add(p_position, l_missile);
                    playerEntities.Add(l_missile);
                    // The shake vector is the looking direction times five; for example, looking
                    // right gives (5, 0).
                    m_controller.shake(p_looking * 5f, p_position);
                    break;
            }
        }
        else if (p_team == 2)
        {
            switch (p_id)
            {
                case 1:
                    Transform l_fire = Instantiate(m_fireballPrefab);
                    l_fire.position = p_position;
                    l_fire.SetParent(transform);
                    l_fire.name = "Fireball";
                    l_missile = l_fire.GetComponent<Missile>();
                    l_missile.team = Entity.ENEMY;
                    l_missile.initialize(m_controller, MapController.ENEMY_MISSILE_LAYER);
                    l_missile.id = p_id;
                    l_missile.looking = l_missile.direction = p_looking;
                    l_missile.applyLooking();
                    m_map[MapController.ENEMY_MISSILE_LAYER].Add(p_position, l_missile);
                    enemyEntities.Add(l_missile);
                    break;
            }
        }

        // Appending here places a missile fired after a snapshot above that snapshot's count, so
        // undo discards it.
        m_entities.Add(l_missile);
        return l_missile;
    }

    public void removeEntity(int p_layer, Entity p_entity)
    {
        // Removes whatever is stored at the entity's current cell without checking that it is this
        // entity. If the cell is empty, it only logs a warning.
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            m_map[p_layer].Remove(p_entity.position);
        }
        else
        {
            Debug.LogWarningFormat("trying to remove {0} at {1} in layer {2} is in layer {3}", p_entity.name, p_entity.position, p_layer, p_entity.layer);
        }
    }

    public void removeEntity(int p_layer, Entity p_entity, Vector2 p_position)
    {
        // Silent variant keyed by an explicit position, for when the entity's own position is not
        // the stored key.
        if (m_map[p_layer].ContainsKey(p_position))
        {
            m_map[p_layer].Remove(p_position);
        }
    }

    public void addEntity(int p_layer, Entity p_entity)
    {
        // An occupied cell is never overwritten. The existing occupant stays and the new entity is
        // left out of the layer, with a warning.
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            Debug.LogWarningFormat("trying to put {0} into {1} but {2} already exists there.", p_entity.name, p_entity.position, m_map[p_layer][p_entity.position].name);
        }
        else
        {
            m_map[p_layer].Add(p_entity.position, p_entity);
        }
    }

    public void addEntity(int p_layer, Entity p_entity, Vector2 p_position)
    {
        // Silent variant: an occupied cell leaves the entity out of the layer without a warning.
        if (m_map[p_layer].ContainsKey(p_position))
        {
            return;
        }
        m_map[p_layer].Add(p_position, p_entity);
    }

    public void move(int p_layer, Entity p_entity, Vector2 p_direction)
    {
        // Expects p_entity.position to still hold the old cell; the entity's position is not
        // changed here. For example, an entity at (3,5) moving right is re-keyed to (4,5). If that
        // cell is taken, the entity ends up absent from the layer.
        if (m_map[p_layer].ContainsKey(p_entity.position))
        {
            m_map[p_layer].Remove(p_entity.position);
        }
        Vector2 l_position = p_entity.position + p_direction;
        if (!m_map[p_layer].ContainsKey(l_position))
        {
            m_map[p_layer].Add(l_position, p_entity);
        }
    }

    // populate the map from the list of layers and entities provided
    private void createLevel(Level p_level)
    {
        m_controller.setCameraBoundries(p_level);
        // Each data layer gets a container object named after it. createWalker and createHolyWater
        // later parent new entities under a child named "entity", so one container must carry that
        // name.
        for (int l_layerIndex = 0; l_layerIndex < m_level.level.Count; l_layerIndex++)
        {
            GameObject l_container = new GameObject(Level.LAYER_NAMES[l_layerIndex]);
            l_container.transform.SetParent(transform);
            for (int l_y = 0; l_y < p_level.height; l_y++)
            {
                for (int l_x = 0; l_x < p_level.width; l_x++)
                {
                    // Data layer 1 becomes PHYSICS_LAYER 0, and so on up to the enemy missile
                    // layer.
                    int l_layer = l_layerIndex - 1; // sub 1 for background layer
                    string l_id = p_level.level[l_layerIndex][l_y, l_x];
                    // Rows are counted from the top but y grows upward. With height 8, row 0 lands
                    // at y 8 and row 7 at y 1.
                    Entity l_newEntity = createEntity(l_id, l_x, p_level.height - l_y, l_layer, l_container.transform);
                    if (null != l_newEntity)
                    {
                        // Bonuses join the lists but are never stored in a layer dictionary, so
                        // position lookups do not find them.
                        if(!(l_newEntity is Bonus))
                        {
                            addEntity(l_newEntity.layer, l_newEntity);
                        }
                        // The type tests below sort entities into the player or enemy list, and
                        // the player is handed to the controller. Types matching none of the tests
                        // stay only in m_entities and their layer.
                        m_entities.Add(l_newEntity);
                        if(l_newEntity is Ghost)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if(l_newEntity is Walker)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if(l_newEntity is Exit)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                        if(l_newEntity is Bonus)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                        if(l_newEntity is Player)
                        {
                            m_controller.setPlayer(l_newEntity as Player);
                        }
                        if(l_newEntity is Crate)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is TrapDoor)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is ReWalker)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is FastWalker)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is Flyer)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is BulletBlock)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is SpawnWalker)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is Portcullis)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is Chaser)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is AcidWalker)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is Golem)
                        {
                            enemyEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is HolyWaterJar)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                        if (l_newEntity is Sign)
                        {
                            playerEntities.Add(l_newEntity);
                        }
                    }
                }
            }
        }
        // Paths and connections find entities by position in the layer dictionaries, so they must
        // run after every layer is placed. Tiled walls are configured last, once all walls exist.
        applyPaths(p_level);

        applyConnections(p_level);

        configureTiledSprites();
    }

    /// <summary>
    /// Both ends of each connection are looked up in the physics layer. A trap door, portcullis or
    /// holy water jar source receives the switch's position and animator.
    /// </summary>
    private void applyConnections(Level p_level)
    {
        for (int l_i = 0; l_i < p_level.connections.Count; l_i++)
        {
            Entity l_source = getEntity(PHYSICS_LAYER, p_level.connections[l_i].source);
            Entity l_target = getEntity(PHYSICS_LAYER, p_level.connections[l_i].target);
            if (l_source is TrapDoor && l_target is TrapDoorSwitch)
            {
                ((TrapDoor)l_source).setSwitch(l_target.position, l_target.getAnimator());
            }
            if (l_source is Portcullis && l_target is TrapDoorSwitch)
            {
                ((Portcullis)l_source).setSwitch(l_target.position, l_target.getAnimator());
            }
            if (l_source is HolyWaterJar && l_target is TrapDoorSwitch)
            {
                ((HolyWaterJar)l_source).setSwitch(l_target.position, l_target.getAnimator());
            }
            // The target is then taken out of its layer dictionary, so switches no longer occupy
            // map cells but remain in m_entities. The target must exist, because its layer is read
            // unconditionally.
            removeEntity(l_target.layer, l_target);
        }
    }

    /// <summary>
    /// Paths attach to whatever occupies their target cell in the entity layer. PathCharacter gets
    /// the node list, BulletBlock gets it through its static setter, other types are ignored, and
    /// an empty cell logs a warning.
    /// </summary>
    private void applyPaths(Level p_level)
    {
        for (int l_i = 0; l_i < p_level.paths.Count; l_i++)
        {
            NodePath l_nodePath = p_level.paths[l_i];
            Entity l_traveller = getEntity(ENTITY_LAYER, l_nodePath.target);
            if (l_traveller != null)
            {
                if (l_traveller is PathCharacter)
                {
                    ((PathCharacter)l_traveller).setNodes(l_nodePath.points);
                }
                else if (l_traveller is BulletBlock)
                {
                    BulletBlock.setPath((BulletBlock)l_traveller, l_nodePath.points);
                }
            }
            else
            {
                Debug.LogWarningFormat("No Path Character at {0}", l_nodePath.target);
            }
        }
    }

    /// <summary>
    /// Captures the static walk phases, the turn frame count, the entity count and one meta per
    /// entity, in m_entities order, so undo can match metas by index.
    /// </summary>
    public void createUndoPoint()
    {
        LevelBackup l_backup = new LevelBackup();
        l_backup.playerWalkPhase = Character.playerWalkPhase;
        l_backup.enemyWalkPhase = Character.enemyWalkPhase;
        l_backup.turnFrames = m_controller.turnFrames;
        l_backup.totalEntities = m_entities.Count;
        for (int l_i = 0; l_i < m_entities.Count; l_i++)
        {
            l_backup.metas.Add(m_entities[l_i].getMeta());
        }
        m_backups.Push(l_backup);
    }

    public void undo()
    {
        // With no snapshot left, undo does nothing.
        if (m_backups.Count <= 0)
        {
            return;
        }
        for (int l_layerIndex = 0; l_layerIndex < m_map.Count; l_layerIndex++)
        {
            // Every layer is emptied and nothing in this method refills them. Putting entities
            // back into the map is left to applyMeta.
            m_map[l_layerIndex].Clear();
        }
        LevelBackup l_backup = m_backups.Pop();
        Character.playerWalkPhase = l_backup.playerWalkPhase;
        Character.enemyWalkPhase = l_backup.enemyWalkPhase;
        m_controller.turnFrames = l_backup.turnFrames;
        int l_originalLength = l_backup.totalEntities;
        // Every creation appends to m_entities, so entities made after the snapshot sit above its
        // count. For example, a snapshot of 40 entities followed by two stakes gives 42: indices 0
        // to 39 get their metas back, and 41 then 40 are removed.
        for (int l_i = 0; l_i < l_backup.totalEntities; l_i++)
        {
            m_entities[l_i].applyMeta(l_backup.metas[l_i]);
        }
        if(m_entities.Count > l_originalLength)
        {
            // Iterates backwards so that RemoveAt does not shift entries still waiting to be
            // removed.
            for(int l_i = m_entities.Count - 1; l_i>=l_originalLength;l_i--)
            {
                Entity l_entity = m_entities[l_i];
                if(playerEntities.Contains(l_entity)) {
                    playerEntities.Remove(l_entity);
                }
                if (enemyEntities.Contains(l_entity))
                {
                    enemyEntities.Remove(l_entity);
                }
                l_entity.removeUnknownEntity();
                m_entities.RemoveAt(l_i);
            }
        }
    }

    private void configureTiledSprites()
    {
       // Only TiledWall entities are configured.
       foreach(Entity l_entity in m_entities)
        {
            if(l_entity is TiledWall)
            {
                ((TiledWall)l_entity).configureSprite();
            }
        }
    }

    /// <summary>
    /// Inactive entities are skipped. p_init is passed through unchanged to each collision check.
    /// </summary>
    public void entityCollisionCheck(List<Entity> p_entities, bool p_init = false)
    {
        foreach(Entity l_entity in p_entities)
        {
            if (!l_entity.active)
            {
                continue;
            }
            l_entity.checkCollision(p_init);
        }
        // p_entities may be one of the team lists. Adding to a List while foreach enumerates it
        // throws InvalidOperationException, so queued spawns are merged only after the loop.
        for(int l_i = 0; l_i < m_enemiesToAdd.Count; l_i++)
        {
            enemyEntities.Add(m_enemiesToAdd[l_i]);
        }
        for(int l_i = 0; l_i < m_playersToAdd.Count; l_i++)
        {
            playerEntities.Add(m_playersToAdd[l_i]);
        }
        m_enemiesToAdd.Clear();
        m_playersToAdd.Clear();
    }

    public void update()
    {
        // Updates every entity in creation order, including inactive ones.
        m_entities.ForEach(l_entity => l_entity.update());
    }

    /// <summary>
    /// p_scaleX mirrors the walker horizontally when it is -1. The walker enters the entity layer
    /// at once, but enters enemyEntities only through the queue.
    /// </summary>
    public Walker createWalker(Vector2 p_position, int p_scaleX)
    {
        string l_path = "Prefabs/entity/WalkerMC";
        Transform l_prefab = Resources.Load<Transform>(l_path);
        Transform l_entityContainer = Instantiate(l_prefab);
        l_entityContainer.SetParent(transform.Find("entity"));
        l_entityContainer.localPosition = p_position;
        l_entityContainer.localScale = new Vector3(p_scaleX, 1f, 1f);
        Walker l_walker = l_entityContainer.GetComponent<Walker>();
        // Drops Unity's "(Clone)" suffix and appends the cell, for example "WalkerMC[3,5]".
        l_walker.name = l_walker.name.Replace("(Clone)", string.Empty);
        l_walker.name += string.Format("[{0},{1}]", p_position.x, p_position.y);
        l_walker.initialize(m_controller, MapController.ENTITY_LAYER);
        addEntity(MapController.ENTITY_LAYER, l_walker);
        m_enemiesToAdd.Add(l_walker);
        m_entities.Add(l_walker);
        return l_walker;
    }

    /// <summary>
    /// Unlike createWalker, this does not put the holy water into any layer dictionary. It is only
    /// queued for playerEntities and added to m_entities.
    /// </summary>
    public HolyWater createHolyWater(Vector2 p_position, int p_scaleX)
    {
        string l_path = "Prefabs/entity/HolyWaterMC";
        Transform l_prefab = Resources.Load<Transform>(l_path);
        Transform l_entityContainer = Instantiate(l_prefab);
        l_entityContainer.SetParent(transform.Find("entity"));
        l_entityContainer.localPosition = p_position;
        l_entityContainer.localScale = new Vector3(p_scaleX, 1f, 1f);
        HolyWater l_holyWater = l_entityContainer.GetComponent<HolyWater>();
        l_holyWater.name = l_holyWater.name.Replace("(Clone)", string.Empty);
        l_holyWater.name += string.Format("[{0},{1}]", p_position.x, p_position.y);
        l_holyWater.initialize(m_controller, MapController.ENTITY_LAYER);
        m_playersToAdd.Add(l_holyWater);
        m_entities.Add(l_holyWater);
        return l_holyWater;
    }

    /// <summary>
    /// "-" marks an empty cell. Otherwise the id is stripped of modifiers and loaded from Resources
    /// at "Prefabs/&lt;layer name&gt;/&lt;id&gt;". A missing prefab yields null.
    /// </summary>
    public Entity createEntity(string p_id, int p_x, int p_y, int p_layer, Transform p_parent, Meta p_meta = null)
    {
        if (p_id.Equals("-"))
        {
            return null;
        }
        if (p_layer == (int)Level.ENTITY_LAYER.Background)
        {
            return null;
        }
        Vector2 l_doorOpen = Vector2.zero;
        float l_flipX = 1f;
        int l_rotateAmount = 0;
        int l_plusCount = 0;
        // A "%" in the id mirrors the object horizontally.
        if (p_id.Contains("%"))
        {
            p_id = p_id.Replace("%", string.Empty);
            l_flipX = -1f;
        }
        if(p_id.Contains("+"))
        {
            // Each "+" adds a quarter turn. For example, two "+" give a z rotation of -180
            // degrees.
            l_plusCount = p_id.Count(x => x == '+');
            l_rotateAmount = l_plusCount;
            p_id = p_id.Replace("+", string.Empty);
        }
        // The three door ids share the "DoorMC" prefab and differ only in the open direction
        // passed to setDoor.
        if (p_id.Equals("DoorClosedMC"))
        {
            l_doorOpen = Vector2.zero;
            p_id = "DoorMC";
        }
        else if (p_id.Equals("DoorOpenLeftMC"))
        {
            l_doorOpen = Vector2.left;
            p_id = "DoorMC";
        }
        else if (p_id.Equals("DoorOpenRightMC"))
        {
            l_doorOpen = Vector2.right;
            p_id = "DoorMC";
        }
        // LAYER_NAMES is indexed by data layer, so the map layer is shifted back up by one to
        // match createLevel's container names.
        string l_path = string.Format("Prefabs/{0}/{1}", Level.LAYER_NAMES[p_layer + 1], p_id);

        Transform l_prefab = Resources.Load<Transform>(l_path);
        if(null == l_prefab)
        {
            return null;
        }
        Transform l_entityContainer = Instantiate(l_prefab);
        l_entityContainer.SetParent(p_parent);
        l_entityContainer.localPosition = new Vector2(p_x, p_y);
        l_entityContainer.localScale = new Vector2(l_flipX, 1f);
        if (l_rotateAmount > 0)
        {
            l_entityContainer.eulerAngles = new Vector3(0f, 0f, -90f * l_rotateAmount);
        }

        Entity l_entity = l_entityContainer.GetComponent<Entity>();
        if (null == l_entity)
        {
            // A prefab with no Entity component stays in the scene under p_parent, named by the
            // bare id. Returning null keeps it out of every layer and list.
            l_entityContainer.name = p_id;
            // not really an entity but it is accounted for
            return null;
        }

        l_entity.name = l_entity.name.Replace("(Clone)", string.Empty);
        l_entity.name += string.Format("[{0},{1}]", p_x, p_y);
        l_entity.initialize(m_controller, p_layer);

        if(l_entity is Door)
        {
            ((Door)l_entity).setDoor(l_doorOpen, false);
        }

        if(l_entity is BulletBlock)
        {
            // Bullet blocks are not rotated visually; the "+" count sets their direction instead.
            l_entityContainer.eulerAngles = Vector3.zero;
            ((BulletBlock)l_entity).setDirection(l_plusCount);
        }

        if (null != p_meta)
        {
            // A meta passed in is applied after initialize, so it overrides the state that
            // initialize set.
            l_entity.applyMeta(p_meta);
        }

        return l_entity;
    }
}
