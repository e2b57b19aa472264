/*
 * Shows the level-failed popup with restart, quit and exit buttons, and passes each button press
 * on to the callers that subscribed through the matching add method. open plays the shared
 * popup-in animation and attaches the button listeners. close detaches them before the inherited
 * delayed destroy, so open is expected to run before close.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelFailedMenu : View
{
    [SerializeField]
    private Button m_restartButton;
    [SerializeField]
    private Button m_quitButton;
    [SerializeField]
    private Button m_exitButton;
    [SerializeField]
    private CanvasGroup m_background;
    [SerializeField]
    private RectTransform m_content;

    private CanvasGroup m_canvas;

    /// <summary>
    /// Each event starts with an empty delegate, so a press with no subscribers does nothing.
    /// Callers register and unregister through the add and remove methods below.
    /// </summary>
    private event System.Action m_restartAction  = delegate {};
    private event System.Action m_quitAction     = delegate {};
    private event System.Action m_exitAction     = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        // The content's CanvasGroup is looked up here rather than serialized, and it fades in
        // together with the background.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // Configure buttons
        m_restartButton.onClick.AddListener(onRestartButton);
        m_quitButton.onClick.AddListener(onQuitButton);
        m_exitButton.onClick.AddListener (onExitButton);
    }

    public override void close()
    {
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_exitButton.onClick.RemoveListener (onExitButton);

        // Listeners come off first because the inherited close destroys the object only after 0.5
        // + 0.7 = 1.2 seconds, and the buttons stay on screen until then.
        base.close();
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
