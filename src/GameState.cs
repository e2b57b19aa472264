// -------------------- Game States --------------------
public class GameState
{
	/// <summary>
	/// Captured once in the constructor, so the controller's stateController, map and player must
	/// already exist when a state is created.
	/// </summary>
	protected GameController m_controller;
	protected GameStateController m_stateController;
	protected MapController m_map;
	protected Player m_player;

	public GameState( GameController p_controller )
	{
		m_controller = p_controller;
		m_stateController = m_controller.stateController;
		m_map = m_controller.map;
		m_player = m_controller.player;
	}

	/// <summary>
	/// The turn and frame counters live on the controller, so every state shares the same values
	/// and a count survives state changes.
	/// </summary>
	protected int m_turnCount
	{
		get { return m_controller.turnCount; }
		set { m_controller.turnCount = value; }
	}

	protected int m_turnFrames
	{
		get { return m_controller.turnFrames; }
		set { m_controller.turnFrames = value; }
	}

	public virtual void start() { }
	public virtual void update() { }
	public virtual void end() { }
}
