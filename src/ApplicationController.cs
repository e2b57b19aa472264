using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Starts the game and moves between its screens: the intro, the menus, each level loaded into the
/// Game scene, and the views that follow a level's end. Keeps the player's progress and settings,
/// saved as JSON in PlayerPrefs.
/// </summary>
public class ApplicationController : MonoBehaviour
{
    public const string PLAYER_DATA_KEY = "playerData";
    public const string GAME_SCENE = "Game";
    /// <summary>
    /// An empty scene loaded in place of the Game scene when a level is left for the menus.
    /// </summary>
    public const string MENU_SCENE = "Menu";
    public const string REMOVE_ADS_PRODUCT = "removeads";

    [SerializeField]
    private ViewController m_viewController;
    public ViewController viewController { get { return m_viewController; } }

    [SerializeField]
    private SceneController m_sceneController;

    [SerializeField]
    private LevelData m_levelData;
    public LevelData levelData { get { return m_levelData; } }

    /// <summary>
    /// The animated backdrop of the menus, hidden while a level is loaded.
    /// </summary>
    [SerializeField]
    private GameObject m_menuBackground;

    [SerializeField]
    private PurchaseLoading m_purchaseLoading;

    private PlayerData m_playerData;
    public PlayerData playerData { get { return m_playerData; } }

    private GameService m_gameService;
    public GameService gameService { get { return m_gameService; } }

    private GameController m_gameController;
    public GameController gameController { get { return m_gameController; } }

    public bool online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

    private LevelSelectionView m_levelSelection;
    private ReviveMenu m_reviveMenu;

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public void setCurrentLevel(int p_level)
    {
        m_levelData.setCurrentLevel(p_level);
        m_playerData.currentLevel = p_level;
        savePlayerData();
    }

    public void setPlayMusic(bool p_playMusic)
    {
        m_playerData.playMusic = p_playMusic;
        AudioManager.Instance.setPlayMusic(p_playMusic);
        savePlayerData();
    }

    public void setPlaySound(bool p_playSound)
    {
        m_playerData.playSound = p_playSound;
        AudioManager.Instance.setPlaySound(p_playSound);
        savePlayerData();
    }

    /// <summary>
    /// Apple's stores only: the loading overlay stays up until the store has answered.
    /// </summary>
    public void restorePurchases()
    {
        m_purchaseLoading.gameObject.SetActive(true);
        CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(onTransactionsRestored);
    }

    public void onGamePaused()
    {
        PauseMenu l_menu = m_viewController.open(ViewDefinition.PAUSE_MENU) as PauseMenu;
        l_menu.addRestartAction(restartLevel);
        l_menu.addQuitAction(quitLevel);
        l_menu.addResumeAction(resumeLevel);
        l_menu.addExitAction(exitGame);
    }

    /// <summary>
    /// Saves the level's results, gives the ads their turn, then offers the next level, or the end
    /// after the last one.
    /// </summary>
    public void onLevelComplete()
    {
        int l_level = m_levelData.getCurrentIndex();
        bool l_lastLevel = l_level >= m_levelData.getCount() - 1;

        PlayerLevelData l_levelProgress = m_playerData.levelData[l_level];
        l_levelProgress.crossCollected = l_levelProgress.crossCollected || m_gameController.crossCollected;
        if (!l_lastLevel)
            m_playerData.levelData[l_level + 1].unlocked = true;

        m_playerData.vampireKillCount += m_gameController.vampireKillCount;
        m_playerData.zombieKillCount += m_gameController.zombieKillCount;
        m_playerData.headWalkStepCount += m_gameController.walkOnHeadCount;
        savePlayerData();

        // The ad was requested when the level loaded, so it has had the level's time to load.
        AdsManager.instance.DisplayAdsIfNeeded();

        if (l_lastLevel)
        {
            EndGame l_endGame = m_viewController.open(ViewDefinition.END_GAME) as EndGame;
            l_endGame.addMainMenuAction(endGame);
        }
        else
        {
            LevelComplete l_menu = m_viewController.open(ViewDefinition.LEVEL_COMPLETE) as LevelComplete;
            l_menu.addNextAction(nextLevel);
            l_menu.addReplayAction(restartLevel);
            l_menu.addQuitAction(quitLevel);
        }
    }

    public void onLevelFailure()
    {
        m_reviveMenu = m_viewController.open(ViewDefinition.REVIVE_MENU) as ReviveMenu;
        m_reviveMenu.addReviveAction(revive);
        m_reviveMenu.addQuitAction(giveUp);
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void Start()
    {
        m_viewController.initialize(this);
        m_sceneController.initialize(this);
        m_gameService = new GameService();

        loadPlayerData();
        m_levelData.setCurrentLevel(m_playerData.currentLevel);
        AudioManager.Instance.setPlayMusic(m_playerData.playMusic);
        AudioManager.Instance.setPlaySound(m_playerData.playSound);

        StartCoroutine(playIntro());
    }

    private IEnumerator playIntro()
    {
        Animator l_animator = m_viewController.open(ViewDefinition.INTRO).GetComponent<Animator>();

        // The intro's Animator starts its clip once live and holds the last state when done.
        yield return null;
        while (l_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        m_viewController.closeImmediate(ViewDefinition.INTRO);
        openMainMenu();
    }

    /// <summary>
    /// A new player has every level, only the first unlocked, with music and sound on. Levels added
    /// since the last save get an entry, locked.
    /// </summary>
    private void loadPlayerData()
    {
        string l_json = PlayerPrefs.GetString(PLAYER_DATA_KEY, "");
        if (string.IsNullOrEmpty(l_json))
        {
            m_playerData = new PlayerData();
            m_playerData.playMusic = true;
            m_playerData.playSound = true;
            m_playerData.levelData = new List<PlayerLevelData>();
        }
        else
        {
            m_playerData = JsonUtility.FromJson<PlayerData>(l_json);
        }

        while (m_playerData.levelData.Count < m_levelData.getCount())
        {
            m_playerData.levelData.Add(new PlayerLevelData());
        }
        m_playerData.levelData[0].unlocked = true;
    }

    private void savePlayerData()
    {
        PlayerPrefs.SetString(PLAYER_DATA_KEY, JsonUtility.ToJson(m_playerData));
        PlayerPrefs.Save();
    }

    private void openMainMenu()
    {
        MainMenuView l_menu = m_viewController.open(ViewDefinition.MAIN_MENU) as MainMenuView;
        l_menu.addPlayAction(play);
    }

    private void play()
    {
        m_viewController.close(ViewDefinition.MAIN_MENU);
        openLevelSelection();
    }

    private void openLevelSelection()
    {
        m_levelSelection = m_viewController.open(ViewDefinition.LEVEL_SELECTION) as LevelSelectionView;
        m_levelSelection.addLevelAction(startLevel);
        m_levelSelection.addBackAction(backToMainMenu);
    }

    /// <summary>
    /// The closing level selection still reads Escape until it is gone, so its actions come off
    /// first.
    /// </summary>
    private void closeLevelSelection()
    {
        m_levelSelection.removeLevelAction(startLevel);
        m_levelSelection.removeBackAction(backToMainMenu);
        m_viewController.close(ViewDefinition.LEVEL_SELECTION);
    }

    private void backToMainMenu()
    {
        closeLevelSelection();
        openMainMenu();
    }

    private void startLevel()
    {
        closeLevelSelection();
        loadLevel();
    }

    private void loadLevel()
    {
        m_sceneController.loadScene(GAME_SCENE, onLevelUnloaded, onLevelLoaded);
    }

    /// <summary>
    /// Runs behind the covered screen, once the previous scene is gone.
    /// </summary>
    private void onLevelUnloaded()
    {
        m_viewController.closeImmediate(ViewDefinition.GAME_HUD);
        m_menuBackground.SetActive(false);
        // A level left from the pause menu never ended its pause, which halves the music.
        AudioManager.Instance.setMusicVolume(1);
    }

    /// <summary>
    /// An ad due at this level's end is requested now, with the same ended-game count its display
    /// check will read.
    /// </summary>
    private void onLevelLoaded()
    {
        AdsManager.instance.LoadAdIfNeeded();
        m_gameController = Instantiate(Resources.Load<GameController>("Game"));
        GameHud l_hud = m_viewController.open(ViewDefinition.GAME_HUD) as GameHud;
        m_gameController.initialize(this, l_hud);
    }

    private void onMenuUnloaded()
    {
        m_viewController.closeImmediate(ViewDefinition.GAME_HUD);
        m_menuBackground.SetActive(true);
        AudioManager.Instance.setMusicVolume(1);
    }

    private void closeLevelMenus()
    {
        m_viewController.close(ViewDefinition.PAUSE_MENU);
        m_viewController.close(ViewDefinition.LEVEL_COMPLETE);
        m_viewController.close(ViewDefinition.LEVEL_FAILURE);
    }

    private void restartLevel()
    {
        closeLevelMenus();
        loadLevel();
    }

    private void nextLevel()
    {
        setCurrentLevel(m_levelData.getCurrentIndex() + 1);
        restartLevel();
    }

    private void quitLevel()
    {
        closeLevelMenus();
        m_sceneController.loadScene(MENU_SCENE, onMenuUnloaded, openLevelSelection);
    }

    /// <summary>
    /// Play goes on at once, so the pause menu leaves with its pop-out rather than the wait of close.
    /// </summary>
    private void resumeLevel()
    {
        m_viewController.closeImmediate(ViewDefinition.PAUSE_MENU);
        m_gameController.resume();
    }

    private void endGame()
    {
        m_viewController.close(ViewDefinition.END_GAME);
        m_sceneController.loadScene(MENU_SCENE, onMenuUnloaded, openMainMenu);
    }

    /// <summary>
    /// The closing revive menu keeps its button listeners until it is gone, so its actions come off
    /// first.
    /// </summary>
    private void closeReviveMenu()
    {
        m_reviveMenu.removeReviveAction(revive);
        m_reviveMenu.removeQuitAction(giveUp);
        m_viewController.close(ViewDefinition.REVIVE_MENU);
    }

    private void revive()
    {
        closeReviveMenu();
        m_gameController.revive();
        m_playerData.reviveCount++;
        savePlayerData();
    }

    private void giveUp()
    {
        closeReviveMenu();
        LevelFailedMenu l_menu = m_viewController.open(ViewDefinition.LEVEL_FAILURE) as LevelFailedMenu;
        l_menu.addRestartAction(restartLevel);
        l_menu.addQuitAction(quitLevel);
        l_menu.addExitAction(exitGame);
    }

    /// <summary>
    /// Leaves the game as the main menu's exit does.
    /// </summary>
    private void exitGame()
    {
        Application.Quit();
    }

    private void onTransactionsRestored(bool p_success)
    {
        m_purchaseLoading.gameObject.SetActive(false);

        // A restored remove-ads purchase turns the ads off the way AdsManager reads it.
        if (p_success && CodelessIAPStoreListener.Instance.StoreController.products.WithID(REMOVE_ADS_PRODUCT).hasReceipt)
        {
            PlayerPrefs.SetString("AdsRemoved", "true");
            PlayerPrefs.Save();
        }
    }
}
