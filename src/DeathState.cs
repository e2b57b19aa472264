/// <summary>
/// Holds for 45 update frames and lets any running turn counter drain to zero, then asks the
/// controller to handle level failure.
/// </summary>
public class DeathState : GameState
{
	private float m_deathCount;

	public DeathState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
		m_deathCount = 45;
	}

	public override void update()
	{
		m_deathCount--;
		m_turnFrames++;

		if (m_turnCount > 0)
		{
			m_turnCount--;
		}

		if (m_deathCount <= 0)
		{
			m_controller.onLevelFailure();
		}
	}
}
