/*
 * Lets the player step through levels one at a time, showing the level number, lock state and
 * collected-cross state for the selected index. It fires a level action to start an unlocked level
 * and a back action to leave. open reads level and player data from the controller, starts at the
 * player's stored current level and wires the buttons. next and last move the index within the
 * level count, tell the controller about the new selection and refresh the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionView : View
{
    [SerializeField]
    private Button m_backButton;
    [SerializeField]
    private Button m_playButton;
    [SerializeField]
    private Button m_nextButton;
    [SerializeField]
    private Button m_lastButton;

    [SerializeField]
    private Text m_levelNumber;

    [SerializeField]
    private GameObject m_cross;
    [SerializeField]
    private GameObject m_lock;

    [SerializeField]
    private GameServiceButton m_gameServicesButton;

    private PlayerData m_playerData;
    private LevelData  m_levelData;

    /// <summary>
    /// Zero-based index into the player's level data. It stays between 0 and levelData.getCount() -
    /// 1 because the next and last handlers check the bounds before changing it.
    /// </summary>
    private int m_currentLevel;

    private event System.Action m_levelAction = delegate {};
    private event System.Action m_backAction  = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        m_levelData = m_controller.levelData;
        m_playerData = m_controller.playerData;

        m_currentLevel = m_playerData.currentLevel;

        m_gameServicesButton.initialize(m_controller);

        // The game services button is hidden on iOS and macOS players, but it is still initialized
        // first.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
            m_gameServicesButton.gameObject.SetActive(false);

        evaluateButtonInteractability();

        // Configure buttons
        m_backButton.onClick.AddListener(onBackButton);
        m_nextButton.onClick.AddListener(onNextButton);
        m_lastButton.onClick.AddListener(onLastButton);
        m_playButton.onClick.AddListener(onLevelButton);

        updateView();
    }

    public override void close()
    {
        m_backButton.onClick.RemoveListener(onBackButton);
        m_nextButton.onClick.RemoveListener(onNextButton);
        m_lastButton.onClick.RemoveListener(onLastButton);
        m_playButton.onClick.RemoveListener(onLevelButton);

        AudioManager.Instance.stopTitleAmbient();

        base.close();
    }

    private void updateView()
    {
        // The displayed number is the index plus one, so index 0 shows 1. For a locked level the
        // number is hidden and the lock is shown instead.
        PlayerLevelData currPlayerLevelData = m_playerData.levelData[m_currentLevel];

        m_lock.SetActive(!currPlayerLevelData.unlocked);
        m_levelNumber.gameObject.SetActive(currPlayerLevelData.unlocked);
        m_levelNumber.text = (m_currentLevel + 1).ToString();

        m_cross.SetActive(currPlayerLevelData.crossCollected);

        m_playButton.interactable = currPlayerLevelData.unlocked;
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes an open game services menu first, and only otherwise acts like the
            // back button.
            if (m_gameServicesButton.menuOpen)
                m_gameServicesButton.closeGameServiceMenu();
            else
                onBackButton();
        }
    }

    public void addLevelAction(System.Action p_levelAction)
    {
        this.m_levelAction += p_levelAction;
    }

    public void removeLevelAction(System.Action p_levelAction)
    {
        this.m_levelAction -= p_levelAction;
    }

    //-----------------------------------
    // Private Functions
    //-----------------------------------
    private void onLevelButton()
    {
        PlayerLevelData currPlayerLevelData = m_playerData.levelData[m_currentLevel];

        // The unlocked state is checked again here, not only through the play button's
        // interactable flag.
        if (currPlayerLevelData.unlocked)
            m_levelAction?.Invoke();
    }

    public void addBackAction(System.Action p_backAction)
    {
        this.m_backAction += p_backAction;
    }

    public void removeBackAction(System.Action p_backAction)
    {
        this.m_backAction -= p_backAction;
    }

    private void onBackButton()
    {
        m_backAction?.Invoke();
    }

    private void onNextButton()
    {
        // With 10 levels the last index is 9. From 8 a press moves to 9; at 9 nothing changes, and
        // the call below disables the next button.
        if (m_currentLevel < m_levelData.getCount() - 1)
        {
            m_currentLevel++;
            m_controller.setCurrentLevel(m_currentLevel);
            updateView();
        }

        evaluateButtonInteractability();
    }

    private void onLastButton()
    {
        if (m_currentLevel > 0)
        {
            m_currentLevel--;
            m_controller.setCurrentLevel(m_currentLevel);
            updateView();
        }

        evaluateButtonInteractability();
    }

    private void evaluateButtonInteractability()
    {
        m_nextButton.interactable = m_currentLevel < m_levelData.getCount() - 1;
        m_lastButton.interactable = (m_currentLevel > 0);
    }
}
