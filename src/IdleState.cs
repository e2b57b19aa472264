/*
 * Waits between turns for player input and turns it into a single action. A pending reload, an
 * allowed directional move (including pushing a crate sideways) or a tap that fires a missile each
 * set the shared turn counter to 3 and hand over to PRE_PLAYER_MOVE; moves and shots first record
 * an undo point. Walking sideways into a character of the other team kills the player instead. The
 * first directional input also closes the tutorial prompt.
 */
using UnityEngine;

public class IdleState : GameState
{
    /// <summary>
    /// Number of frames after start before m_promptOpen is set true again, so that the next
    /// directional input closes the prompt once more.
    /// </summary>
    public const int PROMPT_DELAY = 90;

	private int m_promptCount;
    /// <summary>
    /// Starts true so the first directional input closes the prompt.
    /// </summary>
    private bool m_promptOpen = true;

	public IdleState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
		m_promptCount = PROMPT_DELAY;
	}

	public override void update()
	{
        m_promptCount--;
        if (m_promptCount <= 0 && !m_promptOpen) {
            m_promptOpen = true;
        }

        // Cleared every frame, so a frame without accepted input leaves the player with no
        // direction.
        m_player.direction = Vector2.zero;
        // A shot leaves reloading set, so the next idle frame spends a whole turn reloading
        // instead of reading input, which gives the enemies a move.
        if (m_player.reloading) {
            m_player.reloading = false;
            m_turnCount = 3;

            m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);

            AudioManager.Instance.play("Hunter/Reload", 0);
        } else {
            int input = m_controller.inputDirection;
            bool canMove = false;
            Crate crate = null;

            // Input is a bit mask: any direction bit takes this branch, and a tap is considered
            // only when no direction bit is set.
            if ((input & (SwipeDirection.UP | SwipeDirection.DOWN | SwipeDirection.LEFT | SwipeDirection.RIGHT)) != 0) {
                if (m_promptOpen) {
                    m_controller.closePrompt();
                    m_promptOpen = false;
                }

                m_player.direction = SwipeDirection.getDirection(input);
                canMove = m_map.canMove(m_player, m_player.direction);

                // Pushing and contact death are checked only for sideways input blocked by an
                // entity in the target cell; blocked vertical input changes nothing.
                Character hitCharacter = null;

                // Check for a crate to move
                if (!canMove && ((input & (SwipeDirection.LEFT | SwipeDirection.RIGHT)) != 0) && m_map.hasEntity(MapController.ENTITY_LAYER, m_player.position + m_player.direction)) {
                    Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_player.position + m_player.direction);

                    if (entity is Crate) {
                        crate = entity as Crate;
                    } else if (entity is Character) {
                        hitCharacter = entity as Character;
                        // Touching a character of another team ends the turn at once with the
                        // player killed; a character on the same team just blocks.
                        if (hitCharacter.team != m_player.team) {
                            hitCharacter.setKilledPlayer();
                            m_player.hit();
                            m_controller.death();
                            return;
                        }
                    }

                    // The crate moves only if its own next cell in the same direction is free;
                    // otherwise the player stays put.
                    if (crate != null && m_map.canMove(crate, m_player.direction)) {
                        canMove = true;
                    }
                }

                if (canMove) {
                    // Recorded before any planning, so an undo returns to the state before this
                    // move.
                    m_map.createUndoPoint();

                    if (crate != null) {
                        crate.direction = m_player.direction;
                        // The pushed flag tells PrePlayerMoveState not to plan the crate again,
                        // since its move is planned here.
                        crate.pushed = true;

                        crate.planMove();
                    }

                    // Only horizontal moves change facing, which is the direction shots travel.
                    if (m_player.direction.Equals(Vector2.right)) {
                        m_player.looking = Vector2.right;
                    } else if (m_player.direction.Equals(Vector2.left)) {
                        m_player.looking = Vector2.left;
                    }

                    Vector2 lastPlayerPosition = m_player.position;
                    m_player.planMove();

                    // was this an upwards jump?  if so make sure we didn't just get rebounded by diving pod
                    if (m_player.direction.Equals(Vector2.up) && !m_map.containsObject(MapController.PHYSICS_LAYER, lastPlayerPosition, 2)) {
                        AudioManager.Instance.play("Hunter/Jump", 0);
                    } else if (crate != null) {
                        AudioManager.Instance.play("Crate/Move", 0);
                    } else {
                        AudioManager.Instance.play("Hunter/Step", 0);
                    }

                    m_turnCount = 3;
                    m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);

                    m_player.stakeShake = 0;
                }
            } else if ((input & SwipeDirection.TAP) != 0) {
                // A tap always fires, with no canMove check, along the player's current facing.
                m_map.createUndoPoint();

                m_map.createMissile(1, m_player.position, m_player.looking, Entity.PLAYER);
                AudioManager.Instance.play("Hunter/Shoot", 0);
                m_player.reloading = true;

                m_turnCount = 3;
                m_player.stakeShake = 0;
                m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);
            }
        }
	}
}
