/*
 * Runs the main menu: the play button, music and sound toggles, an animated settings panel, a
 * platform-specific restore-purchases or game services button, and an Escape key chain that ends
 * in an exit confirmation popup. open first checks whether a cross-promotion popup is on screen.
 * If it is, menu audio and toggle state are set up only after that popup's close action fires;
 * otherwise they are set up at once. close removes the restore listener under the same platform
 * test that open used, so the add and remove calls pair up.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MainMenuView : View
{
    [SerializeField]
    private Button m_playButton;

    [SerializeField]
    private DownPressToggle m_musicToggle;
    [SerializeField]
    private DownPressToggle m_soundToggle;

    [SerializeField]
    private Button m_restoreButton;

    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    private Button m_settingsButton;
    
    [SerializeField]
    private Button m_ralnozoButton;


    [SerializeField]
    private RectTransform m_settingsMenu;
    [SerializeField]
    private RectTransform m_settingsContent;
    [SerializeField] 
    private CanvasGroup m_settingsBackground;

    [SerializeField]
    private GameServiceButton m_gameServicesButton;

    [SerializeField]
    private Popup m_confirmationPopup;

    /// <summary>
    /// Seconds the settings panel has been active, summed frame by frame in Update. It is not reset
    /// when the panel closes.
    /// </summary>
    private float m_timeInSettingsMenu = 0;

    private CanvasGroup m_settingsCanvas;

    private PopupController m_promoPopup;

    /// <summary>
    /// True from the settings open handler until the close handler runs. The Escape key uses it to
    /// close the panel before anything else.
    /// </summary>
    bool m_settingsOpen;

    private event System.Action m_playAction    = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        initCrossPromotionAds();

        m_settingsCanvas = m_settingsContent.GetComponent<CanvasGroup>();
        

        // Configure buttons
        m_playButton.onClick.AddListener(onPlayButton);

        m_settingsButton.onClick.AddListener(onSettingsButton);
        m_closeButton.onClick.AddListener(onCloseButton);

        m_musicToggle.addOnClickAction(onToggleMusic);
        m_soundToggle.addOnClickAction(onToggleSound);

        m_ralnozoButton.onClick.AddListener(openRalnozoGames);

        m_gameServicesButton.initialize(m_controller);

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            m_restoreButton.onClick.AddListener(restorePurchases);

            m_gameServicesButton.gameObject.SetActive(false);
        }
        else
        {
            m_restoreButton.gameObject.SetActive(false);
        }
        
    }

    public override void close()
    {
        m_playButton.onClick.RemoveListener(onPlayButton);

        m_settingsButton.onClick.RemoveListener(onSettingsButton);
        m_closeButton.onClick.RemoveListener(onCloseButton);

        m_musicToggle.removeOnClickAction(onToggleMusic);
        m_soundToggle.removeOnClickAction(onToggleSound);

        m_ralnozoButton.onClick.RemoveListener(openRalnozoGames);

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            m_restoreButton.onClick.RemoveListener(restorePurchases);
        }

        base.close();
    }

    private void exitApplication()
    {
        // Both popup handlers hide the popup without destroying it and unsubscribe both events, so
        // the next Escape press can open it again with fresh subscriptions.
        m_confirmationPopup.closeSilent();

        m_confirmationPopup.confirmAction -= exitApplication;
        m_confirmationPopup.closeAction   -= removeConfirmationPopup;

        Application.Quit();
    }

    private void removeConfirmationPopup()
    {
        m_confirmationPopup.closeSilent();

        m_confirmationPopup.confirmAction -= exitApplication;
        m_confirmationPopup.closeAction   -= removeConfirmationPopup;
    }

    public void addPlayAction(System.Action p_playAction)
    {
        this.m_playAction += p_playAction;
    }

    public void removePlayAction(System.Action p_playAction)
    {
        this.m_playAction -= p_playAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onPlayButton()
    {
        m_playAction?.Invoke();
    }

    private void onSettingsButton()
    {
        m_settingsOpen = true;

        // Mirrors the shared popup-in animation: the panel starts at scale 2 and alpha 0, then
        // over 0.5 seconds it scales to 1 with an overshoot and fades in with its background.
        m_settingsContent.localScale = Vector3.one * POPUP_IN_SCALE;
        m_settingsCanvas.alpha = 0;
        m_settingsBackground.alpha = 0;

        m_settingsMenu.gameObject.SetActive(true);

        m_settingsContent.DOScale(1, POPUP_ANIMATION_LENGTH).SetEase(Ease.OutBack);
        m_settingsCanvas.DOFade(1, POPUP_ANIMATION_LENGTH);
        m_settingsBackground.DOFade(1, POPUP_ANIMATION_LENGTH);
    }

    private void onCloseButton()
    {
        m_settingsOpen = false;
        m_settingsContent.DOScale(POPUP_IN_SCALE, POPUP_ANIMATION_LENGTH).SetEase(Ease.InBack);
        m_settingsBackground.DOFade(0, POPUP_ANIMATION_LENGTH);
        // The panel is deactivated only when the content fade ends, so the shrink and fade stay
        // visible for their full 0.5 seconds.
        m_settingsCanvas.DOFade(0, POPUP_ANIMATION_LENGTH).OnComplete(()=> m_settingsMenu.gameObject.SetActive(false));
    }

    private void onToggleMusic(bool isOn)
    {
        m_controller.setPlayMusic(isOn);
    }

    private void onToggleSound(bool isOn)
    {
        m_controller.setPlaySound(isOn);
    }

    private void restorePurchases()
    {
        m_controller.restorePurchases();
    }

    private void Update()
    {
        if (m_settingsMenu.gameObject.activeSelf)
        {
            m_timeInSettingsMenu += Time.deltaTime;

            // Once 5 seconds have accumulated, the achievement unlock is requested on every
            // following frame while the panel stays active.
            if (m_timeInSettingsMenu >= 5)
            {
                m_controller.gameService.unlockThanksAchievement();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape handles the topmost layer first: the settings panel, then the game services
            // menu. Only when neither is open does it show the exit confirmation.
            if (m_settingsOpen)
                onCloseButton();
            else if (m_gameServicesButton.menuOpen)
                m_gameServicesButton.closeGameServiceMenu();
            else
            {
                // The popup is activated before open because closeSilent only deactivates it.
                m_confirmationPopup.gameObject.SetActive(true);
                m_confirmationPopup.open();
                m_confirmationPopup.setBody("Exit Turn Undead?");

                m_confirmationPopup.confirmAction += exitApplication;
                m_confirmationPopup.closeAction   += removeConfirmationPopup;
            }
        }
    }

    private void onPromoPopupClose()
    {
        var promo = m_controller.viewController.promoPopup;

        // Raycasts are turned off before the fade-out, so the fading promo no longer catches input
        // meant for the menu.
        promo.blocksRaycasts = false;
        promo.DOFade(0, 0.5f);

        m_promoPopup.closeAction -= onPromoPopupClose;

        // When a promo was showing, menu audio starts only here, after the promo closes.
        initMainMenu();
    }
    
    private void initCrossPromotionAds()
    {
        if (!CrossPromotion.instance.crossPromotionCurrentlyDisplayed)
        {
            initMainMenu();
        }
        else
        {
            var promo = m_controller.viewController.promoPopup;
            m_promoPopup = promo.GetComponentInChildren<PopupController>();
            m_promoPopup.closeAction += onPromoPopupClose;

            
            promo.blocksRaycasts = false;
            // The promo blocks raycasts only after its 0.5 second fade-in has finished.
            promo.DOFade(1, 0.5f).OnComplete(() => promo.blocksRaycasts = true);
            
        }
    }

    private void initMainMenu()
    {
        AudioManager.Instance.playMenuMusic();
        AudioManager.Instance.playTitleAmbient();
        AudioManager.Instance.play("dracula-title-laugh");
        // The toggles are set from the audio manager's current music and sound state.
        m_musicToggle.setIsOn(AudioManager.Instance.isPlayingMusic());
        m_soundToggle.setIsOn(AudioManager.Instance.isPlayingSound());
    }
}
