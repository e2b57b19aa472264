using System.Collections.Generic;

/// <summary>
/// Holds one state object per GameStateDefinition and runs the current one. Build it before the
/// map, and call initialize after the map and the player exist, since GameState caches them.
/// </summary>
public class GameStateController
{
    private Dictionary<GameStateDefinition, GameState> m_states;

    private GameStateDefinition m_current;
    public GameStateDefinition current { get { return m_current; } }

    public void initialize(GameController p_controller)
    {
        m_states = new Dictionary<GameStateDefinition, GameState>();
        m_states.Add(GameStateDefinition.PLAY, new IntroState(p_controller));
        m_states.Add(GameStateDefinition.IDLE, new IdleState(p_controller));
        m_states.Add(GameStateDefinition.PRE_PLAYER_MOVE, new PrePlayerMoveState(p_controller));
        m_states.Add(GameStateDefinition.PLAYER_MOVE, new PlayerMoveState(p_controller));
        m_states.Add(GameStateDefinition.ENEMY_MOVE, new EnemyMoveState(p_controller));
        m_states.Add(GameStateDefinition.DEATH, new DeathState(p_controller));
        m_states.Add(GameStateDefinition.DEATH_DIVE, new DeathDiveState(p_controller));
        m_states.Add(GameStateDefinition.FINISH, new FinishState(p_controller));
        m_states.Add(GameStateDefinition.PAUSE, new PauseState(p_controller));
    }

    /// <summary>
    /// current is set before the new state starts, so a state may switch again inside its start.
    /// </summary>
    public void setState(GameStateDefinition p_state)
    {
        m_states[m_current].end();
        m_current = p_state;
        m_states[m_current].start();
    }

    public void update()
    {
        m_states[m_current].update();
    }
}
