/*
 * A level-end dialog that pops in and forwards its next, replay and quit buttons to actions that
 * other code adds. Listeners go on in open and come off in close. The actions have no remove
 * methods, so each added action stays attached for the object's lifetime, and adding one twice
 * calls it twice.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level complete dialog with next level, replay and quit, using the shared pop-in animation.
/// </summary>
public class LevelComplete : View
{
    [SerializeField]
    private Button m_nextButton;
    [SerializeField]
    private Button m_replayButton;
    [SerializeField]
    private Button m_quitButton;

    [SerializeField]
    private CanvasGroup m_background;
    [SerializeField]
    private RectTransform m_content;

    /// <summary>
    /// Each starts with an empty handler, so a button with no action added does nothing.
    /// </summary>
    private event System.Action m_nextAction    = delegate {};
    private event System.Action m_replayAction  = delegate {};
    private event System.Action m_quitAction    = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        doPopupInAnimation(m_content, m_content.GetComponent<CanvasGroup>(), m_background);

        // Configure buttons
        m_nextButton.onClick.AddListener(onNextButton);
        m_replayButton.onClick.AddListener(onReplayButton);
        m_quitButton.onClick.AddListener(onQuitButton);
    }

    public override void close()
    {
        // Removing the listeners in close keeps a reopened dialog from firing each handler once
        // for every earlier opening.
        m_nextButton.onClick.RemoveListener(onNextButton);
        m_replayButton.onClick.RemoveListener(onReplayButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);

        base.close();
    }

    public void addNextAction(System.Action p_nextAction)
    {
        this.m_nextAction += p_nextAction;
    }

    public void addReplayAction(System.Action p_replayAction)
    {
        this.m_replayAction += p_replayAction;
    }

    public void addQuitAction(System.Action p_quitAction)
    {
        this.m_quitAction += p_quitAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onNextButton()
    {
        this.m_nextAction?.Invoke();
    }

    private void onReplayButton()
    {
        this.m_replayAction?.Invoke();
    }

    private void onQuitButton()
    {
        this.m_quitAction?.Invoke();
    }
}
