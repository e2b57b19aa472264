/*
 * A dialog that pops in over a background and opens the platform's achievement or leaderboard
 * screens through Social. Its close button only raises the close event, so subscribers decide what
 * closing means. Listeners attached in open are removed in close.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game service dialog: shows the platform's achievements or leaderboards through Social, and a
/// close button forwarded to whoever opened it.
/// </summary>
public class GameServiceMenu : View
{
    [SerializeField]
    private Button m_achievementsButton;
    [SerializeField]
    private Button m_leaderboardsButton;
    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    private CanvasGroup m_background;
    [SerializeField]
    private RectTransform m_content;

    /// <summary>
    /// Starts with an empty handler, so the close button does nothing until someone subscribes.
    /// </summary>
    private event System.Action m_closeAction = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        doPopupInAnimation(m_content, m_content.GetComponent<CanvasGroup>(), m_background);

        // Configure buttons
        m_achievementsButton.onClick.AddListener(onAchievementsButton);
        m_leaderboardsButton.onClick.AddListener(onLeaderboardsButton);
        m_closeButton.onClick.AddListener(onCloseButton);
    }

    public override void close()
    {
        m_achievementsButton.onClick.RemoveListener(onAchievementsButton);
        m_leaderboardsButton.onClick.RemoveListener(onLeaderboardsButton);
        m_closeButton.onClick.RemoveListener(onCloseButton);

        base.close();
    }

    public void addCloseAction(System.Action p_closeAction)
    {
        this.m_closeAction += p_closeAction;
    }

    public void removeCloseAction(System.Action p_closeAction)
    {
        this.m_closeAction -= p_closeAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onAchievementsButton()
    {
        // Both calls hand over to the platform's own screens; nothing in this view waits for them
        // to finish.
        Social.ShowAchievementsUI();
    }

    private void onLeaderboardsButton()
    {
        Social.ShowLeaderboardUI();
    }

    private void onCloseButton()
    {
        // The view doesn't close itself here; a subscriber must call close, which also detaches
        // the button listeners.
        this.m_closeAction?.Invoke();
    }
}
