/*
 * Halves the music volume while paused and restores full volume on exit; during the pause only the
 * shared frame counter advances.
 */
using UnityEngine;

public class PauseState : GameState
{
    public PauseState(GameController p_controller) : base(p_controller) { }

    public override void start()
    {
        AudioManager.Instance.setMusicVolume(0.5f);
    }

    public override void update()
    {
        m_turnFrames++;
    }

    public override void end()
    {
        AudioManager.Instance.setMusicVolume(1);
    }
}
