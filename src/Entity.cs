using DG.Tweening;
using UnityEngine;

/*
 *  Entity
 * 
 *  Base class for any kind of object in a map
 * 
 */
public class Entity : MonoBehaviour
{
    // Unique ID assigned to an entity
    public int id { get; set; }

    // Position to set the entity to
    public Vector2 position { get; set; }

    // Map layer the entity belongs to (0 for walls, 1 for any other entity)
    public int layer { get; set; }

    // Direction of movement
    public Vector2 direction { get; set; }

    // Which direction the entity should be looking at
    public Vector2 looking { get; set; }

    // Is the entity active
    public bool active { get; set; }

    // Render order
    public int renderingOrder { get; set; }

    // Is the entity falling
    public bool falling { get; set; }

    // Will this entity fall when there is a space under it
    public bool falls { get; set; }

    // Has been pushed by another entity
    public bool pushed { get; set; }

    // Is the entity patrolling
    public bool patrolling { get; set; }

    // Is the entity a missile
    public bool missile { get; set; }

    // Team the entity belongs to
    public int team { get; set; }

    // Move two steps
    public bool doubleMove { get; set; }

    // Cannot be destroyed by objects
    public bool indestructible { get; set; }

    // Direction towards the player when this entity killed it
    public Vector2 killedPlayer { get; set; }

    // When deleted and no longer in use but kept for undo (decoys for example)
    public bool erased { get; set; }

    // SHARED 

    protected GameController m_controller;
    protected GameStateController m_stateController;
    protected MapController m_map;
    protected SpriteAnimation m_animator;
    protected SpriteRenderer m_renderer;
    protected Meta m_data;
    protected Vector2 m_targetPoint;

    // CONSTANTS
    public const int PLAYER = 1 << 0;
    public const int ENEMY = 1 << 1;
    public const int WALL = 0x1;
    public const int WALL_CELING = 0x2;
    public const int EXIT = 0x80;
    public const int BREAKABLE_WALL = 0x800;
    public const int NO_STAKE_WALL = WALL | BREAKABLE_WALL;
    public const int DOOR = 0x2000;
    public const int CHASER_PICK_UP = 0x8000;

    /// <summary>
    /// Subclasses call this first and then overwrite id, team and sort order, so the PLAYER id set
    /// here is only a default.
    /// </summary>
    public virtual void initialize(GameController p_controller, int p_layer)
    {
        id = PLAYER;
        position = getPosition();
        active = true;
        layer = p_layer;
        m_controller = p_controller;
        m_stateController = m_controller.stateController;
        m_map = m_controller.map;
        m_renderer = GetComponentInChildren< SpriteRenderer >();
        m_animator = GetComponentInChildren<SpriteAnimation>();

        // With the default offset of 10, layer 0 draws at 90 and layer 1 at 190.
        setRenderOrder( 10 );
    }

    // Read the position from the Unity transform
    public Vector2 getPosition()
    {
        return transform.position;
    }

    // Check if a step in a certain direction stays inside the map
    public bool checkBounds( Vector2 p_direction )
    {
        return m_map.inBounds( position + p_direction );
    }

    // Check if this entity came in contact with another,
    // and act accordingly
    public virtual void checkCollision( bool init = false )
    {
    }

    // Game over occurs
    public virtual void death()
    {
    }

    public virtual void update()
    {
        // Animation is chosen before render, so render's flip and kill offset apply to the frame
        // just selected.
        animate();
        render();
    }

    // Interpolate to the position set in the class,
    // to represent movement
    public virtual void move()
    {
        // While the entity is posed against a player it killed, render places it directly, so
        // interpolation is skipped to keep the two from fighting.
        if( killedPlayer.Equals( Vector2.zero ) )
        {
            // Advances a third of a unit per call, so a one-tile step takes three calls.
            transform.position = Vector3.MoveTowards( transform.position,
                position, 1.0f / 3.0f );
        }
    }

    // Advance the animation
    public virtual void animate()
    {

    }

    public virtual void render()
    {
        if( !killedPlayer.Equals( Vector2.zero ) )
        {
            killedPlayerOffset();
        }
    }

    // Offset the entity towards the player it killed
    public virtual void killedPlayerOffset()
    {
        // Guards the division below against a zero or negative turn count.
        if( m_controller.turnCount <= 0 )
        {
            return;
        }

        // The lean shrinks as turns pass: turnCount 1 gives 0.7 units, turnCount 7 gives 0.1.
        float offset = 0.7f / m_controller.turnCount;
        transform.position = position + ( killedPlayer * offset );
    }

    // Store the direction towards the player that was killed
    public virtual void setKilledPlayer()
    {
        // Check order sets priority: above beats right, right beats below, and left is the
        // fallback, including the same tile. Only horizontal results turn the sprite.
        if( m_controller.player.position.y > position.y )
        {
            killedPlayer = Vector2.up;
            return;
        }
        else if( m_controller.player.position.x > position.x )
        {
            killedPlayer = Vector2.right;
            looking = Vector2.right;
            return;
        }
        else if( m_controller.player.position.y < position.y )
        {
            killedPlayer = Vector2.down;
            return;
        }

        killedPlayer = Vector2.left;
        looking = Vector2.left;
    }

    // Setup the move vector for the entity before all entities
    // in the scene switch from SELECT_ACTION to ENEMY_MOVE
    public virtual void planMove()
    {
        // Doors are pushed before the step, while position is still the tile the move starts from.
        checkForDoor();

        step( direction );

        if( falls == true )
        {
            if( direction.Equals( Vector2.down ) )
            {
                // The landing sound plays only on a downward step that can fall no further; the
                // Player gets no sound when containsObject(PHYSICS_LAYER, position, 2) holds.
                if( !m_map.canFall( position, (this is Player && active) ) )
                {
                    if( !( this is Player ) || !m_map.containsObject( MapController.PHYSICS_LAYER,
                        position, 2 ) )
                    {
                        SingletonBehaviour<AudioManager>.Instance.playDistanceSound( "Hunter/Land", m_controller.player.position,
                                position, 1, 1.0f );
                    }
                }
            }
        }
    }

    // One movement step
    public virtual void step( Vector2 p_direction )
    {
        // The map is updated while position still holds the old tile, so it must run before
        // position changes.
        m_map.move( layer, this, p_direction );

        position += p_direction;
        
        // FastWalker interpolates toward this point instead of position.
        m_targetPoint = position;
    }

    // Push doors/levers in a certain direction
    protected virtual void checkForDoor()
    {
        // Only layer-1 entities with the ENEMY or PLAYER bit push doors. The Player pushes a door
        // in its own tile (object 8 moving right, 16 moving left); everyone pushes an object-4
        // door in the next tile.
        if( layer == MapController.ENTITY_LAYER )
        {
            if( ( id & ( ENEMY | PLAYER ) ) != 0 )
            {
                Door door = null;
                if( id.Equals( PLAYER ) && direction.Equals( Vector2.right )
                    && m_map.containsObject( MapController.PHYSICS_LAYER, position, 8 ) )
                {
                    door = m_map.getEntity( MapController.PHYSICS_LAYER, position ) as Door;
                    if( ( door.position.y == position.y )
                        && m_map.hasEntity( MapController.ENTITY_LAYER, position + Vector2.right ) && door.position.y != ( position.y - 1 )
                        && m_map.hasEntity( MapController.ENTITY_LAYER, position + Vector2.left ) )
                    {
                        // The Player does not push a door on its own row when both side tiles in
                        // layer 1 are occupied.
                        return;
                    }
                    door.push( Vector2.right );
                }
                else if( id.Equals( PLAYER ) && direction.Equals( Vector2.left )
                    && m_map.containsObject( MapController.PHYSICS_LAYER, position, 16 ) )
                {
                    door = m_map.getEntity( MapController.PHYSICS_LAYER, position ) as Door;
                    if( ( door.position.y == position.y )
                        && m_map.hasEntity( MapController.ENTITY_LAYER, position + Vector2.right ) && door.position.y != ( position.y - 1 )
                        && m_map.hasEntity( MapController.ENTITY_LAYER, position + Vector2.left ) )
                    {
                        return;
                    }
                    door.push( Vector2.left );
                }
                else if( direction.Equals( Vector2.right ) && m_map.containsObject( MapController.PHYSICS_LAYER, position + Vector2.right, 4 ) )
                {
                    door = m_map.getEntity( MapController.PHYSICS_LAYER, position + Vector2.right ) as Door;
                    door.push( Vector2.right );
                }
                else if( direction.Equals( Vector2.left ) && m_map.containsObject( MapController.PHYSICS_LAYER, position + Vector2.left, 4 ) )
                {
                    door = m_map.getEntity( MapController.PHYSICS_LAYER, position + Vector2.left ) as Door;
                    door.push( Vector2.left );
                }
            }
        }
    }

    // Handle what gets displayed in front or in the back by
    // tweaking the render order value in the Unity sprite
    protected void setRenderOrder( int p_offset )
    {
        if( m_renderer )
        {
            // Layer 0 sorts at 100 minus offset and any higher layer at 200 minus offset; offset
            // 10 on layer 1 gives 190. Offsets under 100 keep each layer in its own band.
            m_renderer.sortingOrder = ( Mathf.Clamp( layer, 0, 1 ) + 1 ) * 100 - p_offset;
        }
    }

    // Determine if the entity should fall
    public virtual bool fallCheck()
    {
        // An entity moving up never starts falling this turn.
        if( direction.Equals( Vector2.up ) == false )
        {
            if( m_map.canFall( position, ( this is Player && active ) ) )
            {
                direction = Vector2.down;

                if( falling == false )
                {
                    // Fell off a platform
                    falling = true;
                }
                return true;
            }
        }
        // Any turn without a fall clears the falling flag.
        falling = false;
        return false;
    }

    // Get the current state of the entity
    public virtual Meta getMeta()
    {
        // Undo snapshot; only these fields are restored by applyMeta, and every other field keeps
        // its current value.
        return new Meta()
        {
            id          = this.id,
            layer       = this.layer,
            active      = this.active,
            position    = this.position,
            direction   = this.direction,
            looking     = this.looking,
            erased      = this.erased
        };
    }

    // Move the current entity to the same state as another that has been passed in
    public virtual void applyMeta( Meta p_meta )
    {
        // A fading copy of the current sprite, drawn one order above, shows where the entity was
        // before the undo jump. It is only made while the sprite is visible.
        if ( m_renderer.gameObject.activeSelf )
        {
            // Create a ghost and ease it out
            GameObject l_ghost = new GameObject( string.Format( "undo_{0}", name ),
                typeof( SpriteRenderer ) );
            l_ghost.transform.position = m_renderer.transform.position;
            l_ghost.transform.localScale = transform.localScale;
            SpriteRenderer l_spriteRenderer = l_ghost.GetComponent<SpriteRenderer>();
            l_spriteRenderer.sprite = m_renderer.sprite;
            l_spriteRenderer.sortingOrder = m_renderer.sortingOrder + 1;
            l_spriteRenderer.DOFade( 0.0f, 0.6f ).OnComplete( ()=>
            {
                Destroy( l_ghost );
            } );
        }

        // Flags from before the undo are kept so un-erasing and revival can be detected after the
        // fields are overwritten.
        bool l_activeBefore = active;
        bool l_erasedBefore = erased;

        id = p_meta.id;
        layer = p_meta.layer;
        active = p_meta.active;
        direction = p_meta.direction;
        looking = p_meta.looking;
        position = p_meta.position;
        erased = p_meta.erased;
        
        if( !killedPlayer.Equals( Vector2.zero ) )
        {
            // Leaves the kill pose so move and render return to normal placement.
            killedPlayer = Vector2.zero;
        }

        // Visibility is changed only for entities that were erased before this undo.
        if( l_erasedBefore )
        {
            m_renderer.gameObject.SetActive( !erased );
        }

        if( active == true )
        {
            // Active entities are re-registered in the map; inactive ones are not removed here.
            m_map.addEntity( layer, this );
            transform.position = position;
            if( l_activeBefore == false )
            {
                // A revived entity fades in from transparent over 0.6 s, then gets the onRevive
                // hook.
                m_renderer.color = new Color( 1f, 1f, 1f, 0f );
                m_renderer.DOFade( 1.0f, 0.6f );
                onRevive();
            }
        }
    }

    public virtual void onRevive()
    {

    }

    public virtual void removeUnknownEntity()
    {
        // Fades over 0.6 s, then destroys the object; the map entry is not touched here.
        m_renderer.DOFade( 0.0f, 0.6f ).OnComplete( () =>
         {
             Destroy( gameObject );
         } );
    }

    // Deactivate an entity to make it not visible
    public virtual void erase()
    {
        // Erased entities stay alive for undo but leave the map so nothing collides with them.
        active = false;
        erased = true;
        m_renderer.gameObject.SetActive( false );
        m_map.removeEntity( layer, this );
    }

    // Set the rotation of the entity
    public virtual void setRotation( int p_rotation )
    {
        // p_rotation counts quarter turns: 1 gives 90 degrees, 2 gives 180.
        transform.eulerAngles = new Vector3( 0, 0, 90 * p_rotation );
    }

    public virtual SpriteAnimation getAnimator()
    {
        return m_animator;
    }
}
