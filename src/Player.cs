/*
 * The player character. It gets swipe input, kills itself on contact with enemy missiles, certain
 * physics cells or Ghost enemies, and picks its animation each frame from the game state and its
 * movement. animate is a chain of checks in priority order: pause, death, play-intro, finish,
 * stake shake, death dive, active movement, then a resting pose based on lastDirection. stakeShake
 * is set from outside (Missile.pin) and counted down here. death only switches the player off and
 * plays effects; revive switches it back on.
 */
using UnityEngine;
using DG.Tweening;

public class Player : Character
{
    public const int CAMERA_DISPLACE_SPEED = 2;
    public const int CAMERA_DISPLACEMENT = 50;
	public const int WIDTH = 20;
	public const int HEIGHT = 23;

    public const int HIT_RECT_BORDER = 2;

    public const int GUN_LENGTH = 16;

    public const int RESPAWN_DELAY = 60;
    public const int SHIELD_DELAY = 60;
    public const int STAKE_SHAKE_DELAY = 12;
    public const int PROMPT_DELAY = 90;

    public Transform effectTarget;

    int m_introCount;
    int m_respawnCount;
    bool m_respawnKeyLockout;
    bool m_waitKeys;
    int m_promptCount;

    /// <summary>
    /// Player-specific timing and size values used by other game code.
    /// </summary>
    public const int RESPAWNING = 3;
    public int m_lastSwipeDirection;
    InputController m_inputController;

    public bool reloading {
        get;
        set;
    }

    public Vector2 lastDirection {
        get;
        set;
    }

    public int stakeShake {
        get;
        set;
    }

    public bool firing {
        get;
        set;
    }

    

    bool m_playedReload;
    Tweener m_shakeTween;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = PLAYER;
        setRenderOrder(0);
        lastDirection = Vector2.zero;
        team = PLAYER;
        falls = true;
        reloading = false;
        looking = transform.localScale.x > 0 ? Vector2.right : Vector2.left;

        m_inputController = GetComponent<InputController>();
    }

    public virtual int getInput()
    {
        // Input is ignored while the pointer is over a UI element, so taps on buttons do not move
        // the player.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) {
            return 0;
        }
        return m_inputController.getSwipeDirection();
    }

    public override void animate()
    {
        if (m_stateController.current == GameStateDefinition.PAUSE) {
            return;
        }

        if (m_stateController.current == GameStateDefinition.DEATH) {
            m_renderer.sortingOrder = 3000;
            if (!m_animator.currentAnimationName.Equals("DEATH")) {
                m_animator.Play("DEATH");
            }
        } else if (m_stateController.current == GameStateDefinition.PLAY) {
            if (!m_animator.currentAnimationName.Equals("INTRO")) {
                m_animator.PlayWithOnKeyFrameEvent("INTRO", (animation, clip, frame, sprite) => {
                    // m_playedReload is set once and never cleared here, so the reload sound plays
                    // on the first intro only.
                    if (frame == 3 && !m_playedReload) {
                        m_playedReload = true;
                        AudioManager.Instance.play("Hunter/Reload");
                    }
                });
            }
        } else if (m_stateController.current == GameStateDefinition.FINISH) {
            if (!m_animator.currentAnimationName.Equals("FINISH")) {
                m_animator.PlayWithOnKeyFrameEvent("FINISH", (animation, clip, frame, sprite) => {
                    if (frame == 10) {
                        AudioManager.Instance.play("Hunter/Exit");
                    }
                });
            }
        } else if (stakeShake > 0) {
            // The shake starts only on the call where stakeShake still equals its full value; any
            // earlier shake is completed first so the two do not add up.
            if (stakeShake.Equals(STAKE_SHAKE_DELAY)) {
                if (m_shakeTween != null && m_shakeTween.IsActive()) {
                    m_shakeTween.Complete(true);
                }
                m_shakeTween = m_renderer.transform.DOPunchPosition(Vector3.down * 0.5f, 0.48f, 100, 0.1f, false);
            }
            
            // Counts down once per animate call, so the climb pose holds for STAKE_SHAKE_DELAY
            // calls (12).
            stakeShake--;
            string animation = string.Format("CLIMB{0}", playerWalkPhase);
            if (!m_animator.currentAnimationName.Equals(animation)) {
                m_animator.Play(animation);
            }
        } else if (m_stateController.current == GameStateDefinition.DEATH_DIVE) {
            if (!m_animator.currentAnimationName.Equals("FALL")) {
                m_animator.Play("FALL");
            }
        } else if (m_stateController.current == GameStateDefinition.PLAYER_MOVE || m_stateController.current == GameStateDefinition.PRE_PLAYER_MOVE || reloading) {
            string idleAnimation = string.Format("IDLE{0}", playerWalkPhase);
            string walkAnimation = string.Format("WALK{0}", playerWalkPhase);
            string climbAnimation = string.Format("CLIMB{0}", playerWalkPhase);

            // Reloading or firing shows the idle pose even while a direction is set.
            if (reloading || firing) {
                if (!m_animator.currentAnimationName.Equals(idleAnimation)) {
                    m_animator.Play(idleAnimation);
                }
            } else if (direction.Equals(Vector2.right) || direction.Equals(Vector2.left)) {
                if (!m_animator.currentAnimationName.Equals(walkAnimation)) {
                    m_animator.Play(walkAnimation);
                }
            } else if (direction.Equals(Vector2.up) || direction.Equals(Vector2.down)) {

                if (direction.Equals(Vector2.up)) {
                    // Moving up plays the climb animation when the cell has a WALL_CELING and the
                    // jump animation otherwise; moving down likewise plays climb or fall.
                    if (m_map.containsObject(MapController.PHYSICS_LAYER, position, WALL_CELING)) {
                        if (!m_animator.currentAnimationName.Equals(climbAnimation)) {
                            m_animator.Play(climbAnimation);
                        }
                    } else {
                        if (!m_animator.currentAnimationName.Equals("JUMP")) {
                            m_animator.Play("JUMP");
                        }
                    }
                } else if (direction.Equals(Vector2.down)) {
                    if (m_map.containsObject(MapController.PHYSICS_LAYER, position, WALL_CELING)) {
                        if (!m_animator.currentAnimationName.Equals(climbAnimation)) {
                            m_animator.Play(climbAnimation);
                        }
                    } else {
                        if (!m_animator.currentAnimationName.Equals("FALL")) {
                            m_animator.Play("FALL");
                        }
                    }
                }
            }
            // Saved so the resting branch below can tell whether the last move was vertical.
            lastDirection = direction;
        } else {
            string idleAnimation = string.Format("IDLE{0}", playerWalkPhase);
            // The resting branch uses the CLIMB_IDLE animations rather than the moving CLIMB ones.
            string climbAnimation = string.Format("CLIMB_IDLE{0}", playerWalkPhase); 

            if (lastDirection.Equals(Vector2.up) || lastDirection.Equals(Vector2.down)) {
                if (m_map.containsObject(MapController.PHYSICS_LAYER, position, WALL_CELING)) {
                    if (!m_animator.currentAnimationName.Equals(climbAnimation)) {
                        m_animator.Play(climbAnimation);
                    }
                } else {
                    // canFall decides between an airborne pose and the idle pose; after an upward
                    // move the airborne pose is JUMP, otherwise FALL.
                    if (m_map.canFall(position, true)) {
                        if (lastDirection.Equals(Vector2.up)) {
                            if (!m_animator.currentAnimationName.Equals("JUMP")) {
                                m_animator.Play("JUMP");
                            }
                        } else {
                            if (!m_animator.currentAnimationName.Equals("FALL")) {
                                m_animator.Play("FALL");
                            }
                        }
                    } else {
                        if (!m_animator.currentAnimationName.Equals(idleAnimation)) {
                            m_animator.Play(idleAnimation);
                        }
                    }
                }
            } else {
                if (m_map.containsObject(MapController.PHYSICS_LAYER, position, WALL_CELING)) {
                    if (!m_animator.currentAnimationName.Equals(climbAnimation)) {
                        m_animator.Play(climbAnimation);
                    }
                } else {
                    if (m_map.canFall(position, true)) {
                        if (!m_animator.currentAnimationName.Equals("FALL")) {
                            m_animator.Play("FALL");
                        }
                    } else {
                        if (!m_animator.currentAnimationName.Equals(idleAnimation)) {
                            m_animator.Play(idleAnimation);
                        }
                    }
                }
            }
        }
    }

    public override void render()
    {
        base.render();
    }

    public override void hit()
    {
        // kills character
        death();
    }

    public override void death()
    {
        active = false;
        AudioManager.Instance.play("Stake/Hit");
        AudioManager.Instance.play("Hunter/Death");
        // Shakes the view vertically by 8 with no second offset.
        m_controller.shake(new Vector2(0, 8), Vector2.zero);
    }

    public void revive()
    {
        active = true;
    }

    public void checkForHeadStep()
    {
        // Counts a step whenever an enemy entity is in the cell directly below the player.
        Entity head = m_map.getEnemyEntity(position + Vector2.down);

        if (head) {
            m_controller.addWalkOnHeadCount();
        }
    }

    public override void checkCollision(bool init = false)
    {
        // An opposing missile in the player's cell destroys both, and the remaining checks are
        // skipped.
        if (m_map.hasEntity(MapController.ENEMY_MISSILE_LAYER, position)) {
            Entity missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position);
            if (missile.team != team) {
                missile.death(); // kill missile
                death(); // and me
                return;
            }
        }
        // check if ground layer has some death entity
        if (m_map.hasEntity(MapController.PHYSICS_LAYER, position)) {
            Entity entity = m_map.getEntity(MapController.PHYSICS_LAYER, position);

            // player killed
            if ((entity.id & 256) != 0) {
                death();
                return;
            } else if ((entity.id & Entity.CHASER_PICK_UP) != 0) {
                Debug.Log("item pickup! yay!");
            }
        }

        // check if entity layer has some enemy
        Ghost enemy = m_map.getEnemyEntity(position) as Ghost;

        if (enemy) {
            death();
        }
    }
}
