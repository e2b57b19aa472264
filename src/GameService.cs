using UnityEngine;

/// <summary>
/// The platform's game service (Game Center, Play Games) through Social: signs the player in and
/// reports the game's achievements.
/// </summary>
public class GameService
{
    public const string DEFEAT_DRACULA_ACHIEVEMENT = "achievement_defeat_dracula";
    public const string THANKS_ACHIEVEMENT = "achievement_thanks";

    private bool m_thanksUnlocked;

    public GameService()
    {
        Social.localUser.Authenticate(p_success => { });
    }

    public void defeatDracula()
    {
        reportAchievement(DEFEAT_DRACULA_ACHIEVEMENT);
    }

    /// <summary>
    /// The main menu asks on every frame once its time is reached; the achievement is reported once.
    /// </summary>
    public void unlockThanksAchievement()
    {
        if (m_thanksUnlocked)
            return;

        m_thanksUnlocked = true;
        reportAchievement(THANKS_ACHIEVEMENT);
    }

    private void reportAchievement(string p_id)
    {
        Social.ReportProgress(p_id, 100.0, p_success => { });
    }
}
