/// <summary>
/// A turn state that opens the prompt, then keeps the player falling in three-frame steps. Each
/// step is re-planned while fallCheck holds; after that the state switches to DEATH.
/// </summary>
public class DeathDiveState : GameState
{
	public DeathDiveState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
		m_controller.openPrompt();
	}

	public override void update()
	{
		m_turnCount--;
		m_turnFrames++;

		m_player.move();

		if (m_turnCount <= 0)
		{
			if (m_player.fallCheck())
			{
				m_player.planMove();
				m_turnCount = 3;
			}
			else
			{
				m_stateController.setState(GameStateDefinition.DEATH);
			}
		}
	}
}
