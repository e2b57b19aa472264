/*
 * Shows the revive offer with revive and quit buttons, forwarding presses to registered callbacks
 * and playing a heartbeat ambient from open until close. Whether revive is offered depends on the
 * controller's online flag at the time open runs. When online, the revive button is wired and the
 * continue label is shown. When offline, the button is made non-interactable and a no-ads label is
 * shown instead.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class ReviveMenu : View
{
    [SerializeField]
    private Button m_reviveButton;
    [SerializeField]
    private Button m_quitButton;

    [SerializeField]
    private CanvasGroup m_background;
    [SerializeField]
    private RectTransform m_content;

    [SerializeField]
    private Animator m_heart;

    [SerializeField]
    private GameObject m_continueLabel;
    [SerializeField]
    private GameObject m_noAdsLabel;

    private CanvasGroup m_canvas;

    private event System.Action m_reviveAction    = delegate {};
    private event System.Action m_quitAction      = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        AudioManager.Instance.playHeartbeatAmbient();
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // Configure buttons
        m_quitButton.onClick.AddListener(onQuitButton);

        // When offline, no revive listener is attached, so the revive action cannot fire from this
        // menu.
        if (m_controller.online)
        {
            m_reviveButton.onClick.AddListener(onReviveButton);
            m_heart.Play("Idle");
            m_continueLabel.SetActive(true);
            m_noAdsLabel.SetActive(false);
            // The heart sits at y -12 when online and at y 8 when offline, matching whichever
            // label is visible.
            m_heart.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -12);
        }
        else
        {
            m_reviveButton.interactable = false;
            m_heart.Play("Disabled");
            m_continueLabel.SetActive(false);
            m_noAdsLabel.SetActive(true);
            m_heart.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 8);
        }
    }

    public override void close()
    {
        // Stopping the heartbeat here pairs with the start in open. The object itself is destroyed
        // by the inherited delayed close.
        AudioManager.Instance.stopHeartbeatAmbient();
        base.close();
    }

    public void addReviveAction(System.Action p_reviveAction)
    {
        this.m_reviveAction += p_reviveAction;
    }

    public void removeReviveAction(System.Action p_reviveAction)
    {
        this.m_reviveAction -= p_reviveAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onReviveButton()
    {
        this.m_reviveAction?.Invoke();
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
}
