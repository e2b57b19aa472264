/// <summary>
/// Plans this turn's move for every active player-side entity that a push did not already plan,
/// clears every entity's pushed flag, and switches to PLAYER_MOVE from within start.
/// </summary>
public class PrePlayerMoveState : GameState
{
	public PrePlayerMoveState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
        foreach (Entity _entity in m_map.playerEntities)
        {
			if (_entity.active)
				{
					if (!_entity.pushed) {
						_entity.planMove();
					}
				}
				_entity.pushed = false;
        }

		m_stateController.setState(GameStateDefinition.PLAYER_MOVE);
	}

	public override void update()
	{

	}

	public override void end() { }
}
