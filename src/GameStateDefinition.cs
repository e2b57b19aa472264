/// <summary>
/// The states of a level; PLAY is the intro that IntroState runs under.
/// </summary>
public enum GameStateDefinition
{
    PLAY,
    IDLE,
    PRE_PLAYER_MOVE,
    PLAYER_MOVE,
    ENEMY_MOVE,
    DEATH,
    DEATH_DIVE,
    FINISH,
    PAUSE
}
