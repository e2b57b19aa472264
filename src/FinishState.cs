/*
 * Plays the win sound and turns the player to face the other way, then waits 60 update frames
 * before reporting level completion to the controller.
 */
using UnityEngine;

public class FinishState : GameState
{
	private float m_finishCount;

	public FinishState(GameController p_controller) : base(p_controller) { }

	public override void start()
	{
		AudioManager.Instance.play("Gameplay/Win", 0);
		m_finishCount = 60;

		m_player.looking *= -1;
	}

	public override void update()
	{
		m_finishCount--;
		m_turnFrames++;

		if (m_finishCount <= 0)
		{
			m_controller.onLevelComplete();
		}
	}
}
