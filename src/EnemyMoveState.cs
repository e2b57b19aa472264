/// <summary>
/// Animates every active enemy for one turn of update frames, then resolves collisions and picks
/// the next phase. That phase is death if the player is inactive, another player step if the player
/// can still fall, and IDLE otherwise. The enemy walk phase toggles once per finished turn unless
/// the collisions ended the level.
/// </summary>
public class EnemyMoveState : GameState
{
	public EnemyMoveState(GameController p_controller) : base(p_controller) { }

	public override void update()
	{
		for (int i = 0; i < m_map.enemyEntities.Count; i++)
		{
			Entity entity = m_map.enemyEntities[i];
			if (entity.active)
			{
				entity.move();
			}
		}

		m_turnCount--;
		m_turnFrames++;

		if (m_turnCount <= 0)
		{
			m_map.entityCollisionCheck(m_map.enemyEntities);

			if (m_stateController.current != GameStateDefinition.FINISH)
			{
				Character.enemyWalkPhase = Character.enemyWalkPhase == 0 ? 1 : 0;
				if (!m_player.active)
				{
					m_controller.death();
				}
				else if (m_player.fallCheck())
				{
					m_player.planMove();
					m_turnCount = 3;

					m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);
				}
				else
				{
					m_player.checkForHeadStep();
					m_stateController.setState(GameStateDefinition.IDLE);
				}
			}
		}
	}
}
