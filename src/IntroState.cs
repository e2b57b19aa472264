/*
 * Holds the level for 45 update frames with both walk phases reset to 0, then calls
 * lightening.strike() and hands control to IDLE.
 */
using UnityEngine;

public class IntroState : GameState
{
	private int m_introCount;

	public IntroState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
        m_introCount = 45;
        Character.playerWalkPhase = 0;
        Character.enemyWalkPhase = 0;
	}

	public override void update()
	{
        m_introCount--;
        m_turnFrames++;

		if (m_introCount <= 0)
		{
            m_controller.lightening.strike();
			m_stateController.setState(GameStateDefinition.IDLE);
		}
	}
}
