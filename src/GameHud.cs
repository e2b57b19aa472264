/*
 * An in-level overlay whose undo and pause buttons forward their clicks to actions that other code
 * subscribes, and which shows or hides an undo prompt and the collected cross on request. Button
 * listeners are attached in open and detached in both close and closeImmediate. The prompt and the
 * cross start hidden at every open.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// The in-level overlay: undo and pause buttons, the undo prompt, and the cross once it is
/// collected.
/// </summary>
public class GameHud : View
{
    [SerializeField]
    private Button m_undoButton;
    [SerializeField]
    private Button m_pauseButton;

    [SerializeField]
    private GameObject m_prompt;
    [SerializeField]
    private RectTransform m_cross;

    /// <summary>
    /// Both start with an empty handler, so a click with no subscriber does nothing.
    /// </summary>
    private event System.Action m_undoAction    = delegate {};
    private event System.Action m_pauseAction   = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        // Every open hides both again, so neither carries over from an earlier opening.
        m_prompt.SetActive(false);
        m_cross.gameObject.SetActive(false);

        // Configure buttons
        m_undoButton.onClick.AddListener(onUndoButton);
        m_pauseButton.onClick.AddListener(onPauseButton);
    }

    public override void close()
    {
        // Listeners are removed on both close paths, so a later open doesn't add a second copy
        // that would fire the handlers twice.
        m_undoButton.onClick.RemoveListener(onUndoButton);
        m_pauseButton.onClick.RemoveListener(onPauseButton);

        base.close();
    }

    public override void closeImmediate()
    {
        m_undoButton.onClick.RemoveListener(onUndoButton);
        m_pauseButton.onClick.RemoveListener(onPauseButton);

        base.closeImmediate();
    }

    public void openPrompt()
    {
        m_prompt.SetActive(true);
    }

    public void closePrompt()
    {
        m_prompt.SetActive(false);
    }

    /// <summary>
    /// The collected cross pops into its place in the HUD.
    /// </summary>
    public void showCross()
    {
        m_cross.gameObject.SetActive(true);
        // The cross starts at the View's pop-in scale and eases to 1 with OutBack, which
        // overshoots slightly before settling.
        m_cross.localScale = Vector3.one * POPUP_IN_SCALE;
        m_cross.DOScale(1, POPUP_ANIMATION_LENGTH).SetEase(Ease.OutBack);
    }

    public void hideCross()
    {
        m_cross.gameObject.SetActive(false);
    }

    public void addUndoAction(System.Action p_undoAction)
    {
        this.m_undoAction += p_undoAction;
    }

    public void removeUndoAction(System.Action p_undoAction)
    {
        this.m_undoAction -= p_undoAction;
    }

    public void addPauseAction(System.Action p_pauseAction)
    {
        this.m_pauseAction += p_pauseAction;
    }

    public void removePauseAction(System.Action p_pauseAction)
    {
        this.m_pauseAction -= p_pauseAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onUndoButton()
    {
        this.m_undoAction?.Invoke();
    }

    private void onPauseButton()
    {
        this.m_pauseAction?.Invoke();
    }
}
