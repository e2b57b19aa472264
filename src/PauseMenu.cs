/*
 * Shows the pause popup with restart, quit, resume and exit buttons, and forwards each press to
 * the callers registered through the matching add method. open plays the shared popup-in animation
 * and attaches the listeners; both close paths detach them first. close leaves the object to the
 * inherited delayed destroy. closeImmediate plays the popup-out animation and destroys the object
 * only when that animation completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : View
{
    [SerializeField]
    private Button m_restartButton;
    [SerializeField]
    private Button m_quitButton;
    [SerializeField]
    private Button m_resumeButton;
    [SerializeField]
    private Button m_exitButton;

    [SerializeField]
    private CanvasGroup m_background;
    [SerializeField]
    private RectTransform m_content;

    private CanvasGroup m_canvas;

    /// <summary>
    /// Each event starts as an empty delegate, so a button press with no registered callback does
    /// nothing.
    /// </summary>
    private event System.Action m_restartAction     = delegate {};
    private event System.Action m_quitAction        = delegate {};
    private event System.Action m_resumeAction      = delegate {};
    private event System.Action m_exitAction      = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        // The content's CanvasGroup is cached because closeImmediate needs the same group to fade
        // it out again.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // Configure buttons
        m_restartButton.onClick.AddListener(onRestartButton);
        m_quitButton.onClick.AddListener(onQuitButton);
        m_resumeButton.onClick.AddListener(onResumeButton);
        m_exitButton.onClick.AddListener (onExitButton);
    }

    public override void close()
    {
        // Listeners come off before the delayed destroy, so presses during the 1.2 seconds before
        // destruction reach no handler.
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_resumeButton.onClick.RemoveListener(onResumeButton);
        m_exitButton.onClick.RemoveListener (onExitButton);

        base.close();
    }

    public override void closeImmediate()
    {
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_resumeButton.onClick.RemoveListener(onResumeButton);
        m_exitButton.onClick.RemoveListener (onExitButton);

        // This path still takes the 0.5 second out animation. base.closeImmediate is passed as the
        // completion callback and destroys the GameObject when the content fade ends.
        doPopupOutAnimation(m_content, m_canvas, m_background, base.closeImmediate);
    }

    public void addRestartAction(System.Action p_restartAction)
    {
        this.m_restartAction += p_restartAction;
    }

    public void removeRestartAction(System.Action p_restartAction)
    {
        this.m_restartAction -= p_restartAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onRestartButton()
    {
        this.m_restartAction?.Invoke();
    }

    public void addQuitAction(System.Action p_quitAction)
    {
        this.m_quitAction += p_quitAction;
    }

    public void removeQuitAction(System.Action p_quitAction)
    {
        this.m_quitAction -= p_quitAction;
    }

    private void onQuitButton()
    {
        this.m_quitAction?.Invoke();
    }

    public void addResumeAction(System.Action p_resumeAction)
    {
        this.m_resumeAction += p_resumeAction;
    }

    public void removeResumeAction(System.Action p_resumeAction)
    {
        this.m_resumeAction -= p_resumeAction;
    }

    private void onResumeButton()
    {
        this.m_resumeAction?.Invoke();
    }

    public void addExitAction(System.Action p_exitAction)
    {
        this.m_exitAction += p_exitAction;
    }

    public void removeExitAction(System.Action p_exitAction)
    {
        this.m_exitAction -= p_exitAction;
    }

    private void onExitButton()
    {
        this.m_exitAction?.Invoke();
    }
}
