/*
 * Plays out one player turn, then plans the enemy turn. For three update frames it moves the
 * player and every active player-side entity that has a direction. When the counter runs out it
 * resolves collisions and clears those directions. It then either kills the player or, unless the
 * level just finished, plans each active enemy's move and switches to ENEMY_MOVE.
 */
using System.Linq;
using UnityEngine;

public class PlayerMoveState : GameState
{
	public PlayerMoveState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
	}

	public override void update()
	{
		// move all player entities (player and Friendly units)
        m_player.move();
        for (int i = 0; i < m_map.playerEntities.Count; i++) {
			Entity entity = m_map.playerEntities[i];
			if (!entity.direction.Equals(Vector2.zero) && entity.active) {
				entity.move();
			}
		}

		m_turnCount--;
        m_turnFrames++;

		if (m_turnCount <= 0) {
			m_map.entityCollisionCheck(m_map.playerEntities);
			m_player.checkCollision();

			for (int i = 0; i < m_map.playerEntities.Count; i++) {
				// Cleared so that an entity not re-planned next turn is skipped by the direction
				// check in the move loop.
				m_map.playerEntities[i].direction = Vector2.zero;
			}

			if (!m_player.direction.Equals(Vector2.zero)) {
				// The walk phase flips only on turns where the player had a direction.
				Character.playerWalkPhase = Character.playerWalkPhase == 0 ? 1 : 0;
			}

			if (!m_player.active) {
				m_controller.death();
			} else if (m_stateController.current != GameStateDefinition.FINISH) {

				// secondMove is rebuilt on every turn.
				m_map.secondMove.Clear();

				// OrderBy is a stable sort, so non-falling enemies keep their relative order ahead
				// of the falling ones.
				m_map.enemyEntities = m_map.enemyEntities.OrderBy(x => x.falling ? 1 : 0).ToList();

				// Enemies are planned last to first, so the falling ones, sorted to the end, land
				// first; double movers that aren't falling get a second plan after every enemy's
				// first one.
				for (int i = m_map.enemyEntities.Count - 1; i > -1; i--) {
					Entity entity = m_map.enemyEntities[i];
					if (entity.active) {
						entity.planMove();
					}
					if (entity.active && entity.doubleMove && !entity.falling) {
						m_map.secondMove.Add(entity);
					}
				}

				for (int i = m_map.secondMove.Count - 1; i > -1; i--) {
					Entity entity = m_map.secondMove[i];
					entity.planMove();
				}

				m_turnCount = 3;

				m_stateController.setState(GameStateDefinition.ENEMY_MOVE);
			}
		}
	}

	private int sortFallingFirst(Entity l_a, Entity l_b)
	{
		bool aFalling = l_a.falls && m_map.canFall(l_a.position);
		bool bFalling = l_b.falls && m_map.canFall(l_b.position);

		if (aFalling && !bFalling) {
			return -1;
		}
		if (bFalling && !aFalling) {
			return 1;
		}
		return 0;
	}

	public override void end() { }
}
