/*
 * A patrolling, falling enemy that comes back after dying. death takes it off the map and starts a
 * countdown measured in planMove calls. While the countdown runs, move and checkCollision are
 * skipped. When the countdown reaches zero the zombie returns to its cell, or waits one more turn
 * if the cell is taken. Kills are counted on the controller and taken back through onRevive. The
 * countdown is saved in the meta.
 */
using UnityEngine;

public class ReWalker : Character
{
    public static int DEAD_DELAY = 3;

    int m_deadCount;

    bool m_animateDeath;
    
    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        falls = true;
        patrolling = true;
        team = ENEMY;
        setRenderOrder(4);
        m_reverseFlip = true;
        m_animateDeath = false;

        // Faces right only when the x scale is exactly 1.
        looking = transform.localScale.x == 1 ? Vector2.right : Vector2.left;

        if (m_deadCount == 0 && !deathDiving) {
            id = 64;
        }
    }

    public override void planMove()
    {
        if (m_deadCount > 0) {
            m_deadCount--;
            if (m_deadCount == 0) { 
                // If another entity holds the cell, the count goes back to 1 and the rise is tried
                // again on the next planMove.
                if (m_map.hasEntity(layer, position)) {
                    m_deadCount++;
                } else {
                    AudioManager.Instance.playDistanceSound("Zombie/Rise", m_controller.player.position, position, 10);
                                    
                    m_map.addEntity(layer, this);
                    m_animator.Play("REANIMATE_0");
                }
            }
            return;
        } 

        killPatrol();
    }

    public override void move()
    {
        if (m_deadCount == 0) {
            base.move();
        } 
    }

    public override void checkCollision(bool init = false)
    {
        if (m_deadCount == 0) { 
            base.checkCollision(init);
        }
    }

    public override void death()
    {
        AudioManager.Instance.playDistanceSound("Zombie/Death", m_controller.player.position, position, 10);
        
        deathDiving = false;
        m_animateDeath = true;
        m_map.removeEntity(layer, this);
        // Three turns of delay, or four when killed during PLAYER_MOVE, because that turn's
        // planMove is still to come.
        m_deadCount = DEAD_DELAY;
        direction = Vector2.zero;
        // m_animateDeath keeps animate from replacing the death clip until its callback runs.
        m_animator.PlayWithCallBack("DEATH", (x, y) => {
            m_animateDeath = false;
        });

        if (m_stateController.current.Equals(GameStateDefinition.PLAYER_MOVE)) {
            m_deadCount++;
        }

        m_controller.addZombieKill();
    }

    public override void onRevive()
    {
        m_controller.removeZombieKill();
    }

    public override void animate()
    {
        if (m_animateDeath) {
            return;
        }

        if (deathDiving) {
            if (!m_animator.currentAnimationName.Equals("DEATH_DIVE")) {
                m_animator.Play("DEATH_DIVE");
            }
        } else if (!m_map.grounded(position)) {
            if (!m_animator.currentAnimationName.Equals("FALL")) {
                m_animator.Play("FALL");
            }
        } else if (m_deadCount > 0) {
            // The count picks the clip, so REANIMATE_3, _2 and _1 play in turn, and planMove plays
            // REANIMATE_0 on rising.
            if (!m_animator.currentAnimationName.Equals("REANIMATE_" + m_deadCount)) {
                m_animator.Play("REANIMATE_" + m_deadCount);
            }
        } else if (m_stateController.current.Equals(GameStateDefinition.ENEMY_MOVE)) {
            if (!m_animator.currentAnimationName.Equals("MOVE")) {
                m_animator.Play("MOVE");
            }
        } else {
            if (!m_animator.currentAnimationName.Equals("IDLE")) {
                m_animator.Play("IDLE");
            }
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        m_deadCount = (int) p_meta.values["deadCount"];
        // Cleared so that a restored state is not stuck waiting for a death callback from before
        // the restore.
        m_animateDeath = false;
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("deadCount", m_deadCount);
        return meta;
    }
}
