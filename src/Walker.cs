/*
 * Basic enemy walker that falls and patrols. It faces right when its transform's x scale is
 * exactly 1 and plans each move through killPatrol. Each render it picks an animation from death
 * dive, falling, the enemy move phase or idle. Dying raises its draw order, plays DEATH and adds
 * to the controller's vampire kill count, which onRevive takes back.
 */
using UnityEngine;

public class Walker : Character {

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x4;
        falls = true;
        patrolling = true;

        team = ENEMY;
        setRenderOrder(4);

        looking = base.transform.localScale.x == 1 ? Vector2.right : Vector2.left;

        m_reverseFlip = true;
    }

    public override void planMove() {
        killPatrol();
    }

    public override void render() {
        // Inactive walkers skip both the animation choice and the base rendering.
        if (!active) {
            return;
        }

        // The branch order sets priority: a death dive beats falling, falling beats walking, and
        // WALK plays only during the ENEMY_MOVE state.
        if (deathDiving) {
            if (!m_animator.currentAnimationName.Equals("DEATH_DIVE")) {
                m_animator.Play("DEATH_DIVE");
            }
        } else if (!m_map.grounded(position)) {
            if (!m_animator.currentAnimationName.Equals("FALL")) {
                m_animator.Play("FALL");
            }
        } else if (m_stateController.current == GameStateDefinition.ENEMY_MOVE) {
            if (!m_animator.currentAnimationName.Equals("WALK")) {
                m_animator.Play("WALK");
            }
        } else {
            if (m_map.canFall(position)) {
                if (!m_animator.currentAnimationName.Equals("IDLE")) {
                    m_animator.Play("IDLE");
                }
            } else {
                if (!m_animator.currentAnimationName.Equals("IDLE")) {
                    m_animator.Play("IDLE");
                }
            }
        }
        base.render();
    }

    public override void death() {
        base.death();
        // Sorting order 2000 draws the dying walker above every other sorting order set in these
        // files.
        m_renderer.sortingOrder = 2000;
        m_animator.Play("DEATH");
        m_controller.addVampireKill();
        AudioManager.Instance.playDistanceSound("Vampire/Death", m_controller.player.position, position, 2, 1f);
    }

    public override void onRevive() {
        m_controller.removeVampireKill();
    }
}
