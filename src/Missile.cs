/*
 * A projectile entity that flies along its looking direction, one cell per planned move. planMove
 * checks walls, exits and doors before handing over to the base movement. checkCollision hits
 * opposing characters. A player stake (id 1) that meets a plain wall is pinned and turns into a
 * WALL_CELING cell on the physics layer. Any other stop goes through death. getMeta and applyMeta
 * save the current animation, so a pinned stake comes back as a ceiling cell.
 */
using UnityEngine;

public class Missile : Entity
{
    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        missile = true;
        // Stays at order 0 until the first collision check raises it to 199.
        m_renderer.sortingOrder = 0;
        m_animator.Play("IDLE");

        if (team == PLAYER) {
            
            m_renderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }
    }

    public virtual void applyLooking()
    {
        // Horizontal facing is done by mirroring the scale, with the mirror reversed for ENEMY
        // sprites; vertical facing rotates by 270 or 90 degrees instead.
        if (looking.Equals(Vector2.right)) {
            transform.localScale = team == ENEMY ? new Vector3(-1, 1, 1) : Vector3.one;
        } else if (looking.Equals(Vector2.left)) {
            transform.localScale = team == ENEMY ? Vector3.one : new Vector3(-1, 1, 1);
        } else if (looking.Equals(Vector2.up)) {
            transform.eulerAngles = new Vector3(0, 0, 270);
        } else if (looking.Equals(Vector2.down)) {
            transform.eulerAngles = new Vector3(0, 0, 90);
        }
    }

    public override void checkCollision(bool init = false)
    {
        // A missile that leaves the map is switched off without the death animation or sound.
        if (!m_map.inBounds(position)) {
            active = false;
            return;
        }

        setRenderOrder(2);
        m_renderer.sortingOrder = 199;

        Character enemy = m_map.getEntity(MapController.ENTITY_LAYER, position) as Character;

        // Characters that are death diving or on the same team are passed through; indestructible
        // ones still stop the missile but take no hit.
        if (null != enemy && !enemy.deathDiving && enemy.team != team) {
            death();
            if (!enemy.indestructible) {
                enemy.hit();
            }
        }
    }

    public override void planMove()
    {
        direction = looking;
        // check if character is on other side of wall

        Entity l_wall = m_map.getEntity(MapController.PHYSICS_LAYER, position + direction);
        Entity closeWall = m_map.getEntity(MapController.PHYSICS_LAYER, position);

        if (closeWall != null && (closeWall.id & Entity.BREAKABLE_WALL) != 0) {
            death();
            return;
        }

        if (l_wall != null && (l_wall.id & Entity.BREAKABLE_WALL) != 0) {
            death();
            return;
        }

        if (l_wall != null && (l_wall.id & Entity.WALL) != 0) {
            // Only a player stake with id 1 pins; every other missile dies against the wall.
            if (team == PLAYER && id == 1 && (l_wall.id & Entity.BREAKABLE_WALL) == 0) {
                pin();
            } else {
                death();
            }
            return;
        }

        if (l_wall != null && (l_wall.id & Entity.EXIT) != 0) {
            // Moves the sprite a quarter cell into the exit so the death animation plays past the
            // edge.
            transform.position += (Vector3) direction * 0.25f;
            death();
			return;
        }

        Entity l_nextEntity = m_map.getEntity(MapController.ENTITY_LAYER, position + direction);
        if (l_nextEntity != null && (l_nextEntity.id & Entity.DOOR) != 0) {
            death();
        } else {
            base.planMove();
        }
    }

    public void pin()
    {
        m_renderer.maskInteraction = SpriteMaskInteraction.None;
        // Leaves its old layer and takes the WALL_CELING cell on the physics layer, unless one is
        // already there, so the Player climb checks find it.
        m_map.removeEntity(layer, this);
        if (!m_map.containsObject(MapController.PHYSICS_LAYER, position, Entity.WALL_CELING)) {
            layer = MapController.PHYSICS_LAYER;
            id = Entity.WALL_CELING;
            m_map.addEntity(layer, this);
        }

        if (!m_map.containsObject(MapController.ENTITY_LAYER, position, Entity.PLAYER)) {
            m_animator.Play("PIN");
        } else {
            m_animator.Play("PIN");
            // When the player stands on this cell, setting stakeShake to STAKE_SHAKE_DELAY starts
            // the shake tween in Player.animate.
            m_controller.player.stakeShake = Player.STAKE_SHAKE_DELAY;
        }
        setRenderOrder(2);
        m_renderer.sortingOrder = 199;
        AudioManager.Instance.playDistanceSound("Stake/Pin", m_controller.player.position, position, 1, 1);
        active = false;
    }

    public override void death()
    {
        m_map.removeEntity(layer, this);
        m_animator.Play("DEATH");
        // A high sorting order keeps the death animation drawn above other sprites.
        m_renderer.sortingOrder = 3010;

        if (team == PLAYER && id == 1) {
            AudioManager.Instance.playDistanceSound("Stake/Death", m_controller.player.position, position, 8, 1);
        } else {
            AudioManager.Instance.playDistanceSound("Fireball/Death", m_controller.player.position, position, 8, 0.5f);
        }
        active = false;
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("animation", m_animator.currentAnimationName);
        return meta;
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);


        string animation = p_meta.values["animation"].ToString();
        // A saved PIN or PINNED state is restored straight to the PINNED pose and put back on the
        // physics layer; a saved DEATH is not replayed.
        if (animation.Equals("PIN") || animation.Equals("PINNED")) {
            m_animator.Play("PINNED");
            if (!m_map.containsObject(MapController.PHYSICS_LAYER, position, WALL_CELING)) {
                layer = MapController.PHYSICS_LAYER;
                id = WALL_CELING;
                m_map.addEntity(layer, this);
            }
        } else if (!animation.Equals("DEATH")) {
            m_animator.Play(animation);
        }
    }
}
