/*
 * Drives whole sessions through Play, Engine and ApplicationController by clicking buttons by
 * name, pressing keys and stepping frames. It then checks which views are shown, the log, the
 * audio and what was written to PlayerPrefs. The fixed frame counts give menus time to open or
 * close, or a level time to load, before the next check. Tests that restart pass the first
 * session's prefsFolder, so the second session reads what the first one saved. Level strings are
 * built with GameplayTests.level and swapped in with useLevels before a level is chosen.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The screens issue's jobs through ApplicationController and the real view prefabs: the main menu
/// and its settings, game services, restore purchases, the level selection, the level's end,
/// failure and revive, and the pause menu.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// One step right reaches the exit.
    /// </summary>
    public static readonly string EXIT_LEVEL = GameplayTests.level(new[] { "####", "#PE#", "####" });

    /// <summary>
    /// One step right walks into a walker.
    /// </summary>
    private static readonly string DEATH_LEVEL = GameplayTests.level(new[] { "#####", "#PW##", "#####" });

    /// <summary>
    /// A stake kills the walker, then five steps right pass the cross to the exit.
    /// </summary>
    private static readonly string CROSS_LEVEL = GameplayTests.level(new[] { "########", "#P.W+.E#", "########" });

    /// <summary>
    /// xUnit builds a fresh instance for every test, so ConfigServer.clear runs before each one.
    /// </summary>
    public ScreenTests()
    {
        ConfigServer.clear();
    }

    /// <summary>
    /// Reads back the PlayerData JSON stored under PLAYER_DATA_KEY, so asserts see what was
    /// persisted rather than the app's in-memory copy.
    /// </summary>
    private static PlayerData saved()
    {
        return JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString(ApplicationController.PLAYER_DATA_KEY));
    }

    private static T child<T>(Component p_parent, string p_path)
    {
        return p_parent.transform.Find(p_path).GetComponent<T>();
    }

    /// <summary>
    /// activeInHierarchy is false when the object or any of its parents is inactive, so a child of
    /// a closed menu counts as hidden.
    /// </summary>
    private static bool shown(Component p_parent, string p_path)
    {
        return p_parent.transform.Find(p_path).gameObject.activeInHierarchy;
    }

    [Fact]
    public void musicAndSoundTogglesSwitchTheAudioAndARestartedGameKeepsThem()
    {
        using Play l_play = Play.start();
        l_play.click("SettingsButton");
        // Off Apple platforms the restore button does not respond to a click; the iPhone test
        // below shows it working.
        Assert.False(Engine.Click("RestoreButton"));
        l_play.click("MusicToggle");
        l_play.click("SoundToggle");
        Assert.False(AudioManager.Instance.isPlayingMusic() || AudioManager.Instance.isPlayingSound());
        l_play.frames(300);
        Assert.Contains(GameService.THANKS_ACHIEVEMENT, Social.reportedAchievements);

        using Play l_restart = Play.start(p_prefsFolder: l_play.prefsFolder);
        // This session shares the first one's prefs folder, so both mutes must survive: nothing is
        // logged as sound while the menu opens, and both toggles show Off.
        Assert.DoesNotContain(l_restart.log, x => x.StartsWith("sound:"));
        Assert.False(AudioManager.Instance.isPlayingMusic() || AudioManager.Instance.isPlayingSound());
        l_restart.click("SettingsButton");
        MainMenuView l_menu = l_restart.view<MainMenuView>();
        Assert.True(shown(l_menu, "SettingsMenu/Content/MusicToggle/Off") && shown(l_menu, "SettingsMenu/Content/SoundToggle/Off"));
        l_restart.click("MusicToggle");
        // Turning music back on starts the menu music at once.
        Assert.True(l_restart.logged(AudioManager.MENU_MUSIC));
        l_restart.click("CloseSettingsButton");
        l_restart.click("PlayButton");
        Assert.NotNull(l_restart.view<LevelSelectionView>());
    }

    [Fact]
    public void escapeClosesTheSettingsThenTheGameServiceMenuThenAsksBeforeQuitting()
    {
        using Play l_play = Play.start();
        MainMenuView l_menu = l_play.view<MainMenuView>();
        l_play.click("MoreGamesButton");
        Assert.Single(Application.openedUrls);

        l_play.click("SettingsButton");
        // Escape first closes the open settings without raising the exit popup; a second press
        // closes the game service menu, and only a third press, with nothing open, asks about
        // quitting.
        l_play.key(KeyCode.Escape);
        l_play.frames(10);
        Assert.False(shown(l_menu, "SettingsMenu") || shown(l_menu, "ExitPopup"));
        l_play.click("GameServicesButton");
        l_play.key(KeyCode.Escape);
        l_play.frames(60);
        Assert.Null(l_play.view<GameServiceMenu>());
        Assert.False(shown(l_menu, "ExitPopup"));

        l_play.key(KeyCode.Escape);
        Assert.True(shown(l_menu, "ExitPopup"));
        l_play.click("CancelExitButton");
        l_play.frames(10);
        // Cancel hides the popup without requesting a quit; the next Escape brings it back so
        // Confirm can be clicked.
        Assert.False(shown(l_menu, "ExitPopup") || Application.quitRequested);
        l_play.key(KeyCode.Escape);
        l_play.click("ConfirmExitButton");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void gameServiceMenuShowsAchievementsAndLeaderboardsAndClosesFromBothMenus()
    {
        using Play l_play = Play.start();
        l_play.click("GameServicesButton");
        l_play.click("AchievementsButton");
        l_play.click("LeaderboardsButton");
        // Both buttons report through the log rather than through a view.
        Assert.True(l_play.logged("social: achievements shown") && l_play.logged("social: leaderboards shown"));
        l_play.click("CloseButton");
        l_play.frames(60);
        Assert.Null(l_play.view<GameServiceMenu>());

        // The same menu also opens from the level selection, and Escape there closes it without
        // leaving the selection.
        l_play.click("PlayButton");
        l_play.click("GameServicesButton");
        Assert.NotNull(l_play.view<GameServiceMenu>());
        l_play.key(KeyCode.Escape);
        l_play.frames(60);
        Assert.Null(l_play.view<GameServiceMenu>());
        Assert.NotNull(l_play.view<LevelSelectionView>());
    }

    [Fact]
    public void applePlatformsHideGameServicesAndRestorePurchasesWaitsForTheStore()
    {
        using Play l_play = Play.start(RuntimePlatform.IPhonePlayer);
        GameObject l_loading = l_play.app.transform.Find("Canvas/PurchaseLoading").gameObject;
        // On the iPhone platform the game services button cannot be clicked, either here or later
        // in the level selection.
        Assert.False(Engine.Click("GameServicesButton"));
        l_play.click("SettingsButton");
        l_play.click("RestoreButton");
        // The loading overlay stays up until the store answers during the following frames.
        Assert.True(l_loading.activeSelf);
        l_play.frames(60);
        Assert.True(l_play.logged("store: purchases restored"));
        Assert.False(l_loading.activeSelf || AdsManager.instance.AreAdsRemoved());

        // Once the ad removal product is owned, a second restore turns ads off.
        CodelessIAPStoreListener.ownedProducts.Add(ApplicationController.REMOVE_ADS_PRODUCT);
        l_play.click("RestoreButton");
        l_play.frames(60);
        Assert.True(AdsManager.instance.AreAdsRemoved());
        l_play.click("CloseSettingsButton");
        l_play.click("PlayButton");
        Assert.False(Engine.Click("GameServicesButton"));
    }

    [Fact]
    public void levelSelectionStaysInBoundsSavesTheChoiceAndRefusesALockedLevel()
    {
        using Play l_play = Play.start();
        // With two levels the selection runs from "1" to "2", and only the first is unlocked.
        l_play.useLevels(EXIT_LEVEL, EXIT_LEVEL);
        l_play.click("PlayButton");
        LevelSelectionView l_view = l_play.view<LevelSelectionView>();
        Assert.False(child<Button>(l_view, "PreviousButton").interactable);
        l_play.click("NextButton");
        l_play.click("NextButton");
        Assert.Equal("2", child<Text>(l_view, "Level/Number").text);
        Assert.False(child<Button>(l_view, "NextButton").interactable);
        Assert.True(shown(l_view, "Level/Lock"));
        Assert.False(child<Button>(l_view, "PlayButton").interactable);
        // Browsing to the locked level is saved at once: currentLevel 1 is the zero-based index of
        // the level shown as "2".
        Assert.Equal(1, saved().currentLevel);
        // The disabled play button starts no game even after 150 frames.
        l_play.click("PlayButton");
        l_play.frames(150);
        Assert.Null(l_play.app.gameController);
        l_play.click("BackButton");
        l_play.frames(60);
        Assert.Null(l_play.view<LevelSelectionView>());
        Assert.NotNull(l_play.view<MainMenuView>());

        using Play l_restart = Play.start(p_prefsFolder: l_play.prefsFolder);
        l_restart.click("PlayButton");
        l_view = l_restart.view<LevelSelectionView>();
        // The new session reopens on the saved level "2".
        Assert.Equal("2", child<Text>(l_view, "Level/Number").text);
        l_restart.click("PreviousButton");
        Assert.False(shown(l_view, "Level/Lock"));
        Assert.True(child<Button>(l_view, "PlayButton").interactable);
        Assert.False(child<Button>(l_view, "PreviousButton").interactable);
        l_restart.key(KeyCode.Escape);
        l_restart.frames(60);
        Assert.Null(l_restart.view<LevelSelectionView>());
        Assert.NotNull(l_restart.view<MainMenuView>());
    }

    [Fact]
    public void levelCompleteSavesTheProgressAndItsNextReplayAndQuitButtonsWork()
    {
        using Play l_play = Play.start();
        // Three levels are loaded, so after two wins the third can still be checked for its
        // unlock; the first tap is the stake that kills the walker.
        l_play.useLevels(CROSS_LEVEL, EXIT_LEVEL, EXIT_LEVEL);
        l_play.playLevel();
        l_play.tap();
        l_play.swipe(Vector2.right);
        // One right step is undone before the five that reach the exit at column 6 from column 1,
        // which leaves undoCount at 1.
        l_play.click("UndoButton");
        for (int l_i = 0; l_i < 5; l_i++)
        {
            l_play.swipe(Vector2.right);
        }
        l_play.frames(120);
        Assert.NotNull(l_play.view<LevelComplete>());
        PlayerData l_saved = saved();
        // Finishing level 1 with the cross marks it as collected and unlocks level 2, and only
        // level 2.
        Assert.True(l_saved.levelData[0].crossCollected && l_saved.levelData[1].unlocked);
        Assert.False(l_saved.levelData[2].unlocked);
        Assert.Equal((1, 1), (l_saved.vampireKillCount, l_saved.undoCount));

        l_play.click("NextLevelButton");
        l_play.frames(150);
        // Next level moves both the live index and the saved currentLevel to 1.
        Assert.Equal((1, 1), (l_play.app.levelData.getCurrentIndex(), saved().currentLevel));
        GameController l_game = l_play.app.gameController;
        l_play.swipe(Vector2.right);
        l_play.frames(120);
        l_play.click("ReplayButton");
        l_play.frames(150);
        // Replay loads a new GameController for the same index, and the earlier win has already
        // unlocked level 3.
        Assert.NotSame(l_game, l_play.app.gameController);
        Assert.Equal(1, l_play.app.levelData.getCurrentIndex());
        Assert.True(saved().levelData[2].unlocked);

        l_play.swipe(Vector2.right);
        l_play.frames(120);
        l_play.click("QuitButton");
        l_play.frames(150);
        LevelSelectionView l_view = l_play.view<LevelSelectionView>();
        Assert.Equal("2", child<Text>(l_view, "Level/Number").text);
        // Quitting returns to the selection on level "2", whose cross was not taken, while level
        // "1" shows its cross.
        Assert.False(shown(l_view, "Level/Cross"));
        l_play.click("PreviousButton");
        Assert.True(shown(l_view, "Level/Cross"));
        Assert.True(l_play.app.transform.Find("MenuBackground").gameObject.activeSelf);
    }

    [Fact]
    public void afterTheLastLevelEndGameLeadsBackToTheMainMenu()
    {
        using Play l_play = Play.start();
        l_play.useLevels(EXIT_LEVEL);
        l_play.playLevel();
        l_play.swipe(Vector2.right);
        l_play.frames(120);
        // With no level after this one, the end game view appears in place of level complete.
        Assert.Null(l_play.view<LevelComplete>());
        Assert.NotNull(l_play.view<EndGame>());
        l_play.click("MainMenuButton");
        l_play.frames(150);
        Assert.Null(l_play.view<EndGame>());
        Assert.NotNull(l_play.view<MainMenuView>());
        Assert.True(l_play.app.transform.Find("MenuBackground").gameObject.activeSelf);
    }

    [Fact]
    public void onlineReviveBringsTheHunterBackAndItsQuitLeadsToTheFailureMenu()
    {
        using Play l_play = Play.start();
        l_play.useLevels(DEATH_LEVEL);
        GameController l_game = l_play.playLevel();
        Vector2 l_start = l_game.player.position;
        l_play.swipe(Vector2.right);
        l_play.frames(120);
        Assert.NotNull(l_play.view<ReviveMenu>());
        Assert.True(l_play.logged(AudioManager.HEARTBEAT_AMBIENT));
        // Revive undoes the death: the hunter is active again at the position recorded before the
        // fatal step, the state is back to IDLE, and the count is saved at once.
        l_play.click("ReviveButton");
        Assert.True(l_game.player.active);
        Assert.Equal((l_start, GameStateDefinition.IDLE), (l_game.player.position, l_game.stateController.current));
        Assert.Equal(1, saved().reviveCount);

        l_play.swipe(Vector2.right);
        l_play.frames(120);
        // The second death offers revive again, and declining it leads to the failure menu.
        l_play.click("QuitButton");
        Assert.NotNull(l_play.view<LevelFailedMenu>());
        l_play.click("ExitButton");
        // Exit only sets quitRequested; the menu stays, so Restart can still be clicked and loads
        // a new GameController.
        Assert.True(Application.quitRequested);
        l_play.click("RestartButton");
        l_play.frames(150);
        Assert.NotSame(l_game, l_play.app.gameController);
        Assert.True(l_play.app.gameController.player.active);

        l_play.swipe(Vector2.right);
        l_play.frames(120);
        // Two quits are needed: the first leaves the revive menu, and the second leaves the
        // failure menu for the level selection.
        l_play.click("QuitButton");
        l_play.click("QuitButton");
        l_play.frames(150);
        Assert.NotNull(l_play.view<LevelSelectionView>());
    }

    [Fact]
    public void offlineReviveIsNotInteractableAndTheNoAdsLabelShows()
    {
        using Play l_play = Play.start(p_online: false);
        l_play.useLevels(DEATH_LEVEL);
        GameController l_game = l_play.playLevel();
        l_play.swipe(Vector2.right);
        l_play.frames(120);
        // Offline, the revive menu shows the no-ads label in place of the continue label and
        // disables its button, so clicking it neither revives the hunter nor counts a revive.
        ReviveMenu l_menu = l_play.view<ReviveMenu>();
        Assert.False(child<Button>(l_menu, "Content/ReviveButton").interactable);
        Assert.True(shown(l_menu, "Content/NoAdsLabel"));
        Assert.False(shown(l_menu, "Content/ContinueLabel"));
        l_play.click("ReviveButton");
        Assert.False(l_game.player.active);
        Assert.Equal(0, l_play.app.playerData.reviveCount);
    }

    [Fact]
    public void pauseMenuExitsRestartsQuitsAndResumes()
    {
        using Play l_play = Play.start();
        l_play.useLevels(EXIT_LEVEL, EXIT_LEVEL);
        GameController l_game = l_play.playLevel();
        l_play.click("PauseButton");
        Assert.Equal(GameStateDefinition.PAUSE, l_game.stateController.current);
        l_play.click("ExitButton");
        // Exit records a quit request but leaves the pause menu open, so Restart can still be
        // clicked.
        Assert.True(Application.quitRequested);
        l_play.click("RestartButton");
        l_play.frames(150);
        Assert.NotSame(l_game, l_play.app.gameController);

        l_play.click("PauseButton");
        l_play.click("QuitButton");
        l_play.frames(150);
        Assert.NotNull(l_play.view<LevelSelectionView>());
        Assert.Null(l_play.view<PauseMenu>());

        // Starts a level again from the selection view.
        l_play.click("PlayButton");
        l_play.frames(150);
        // the pause lands while the hunter is mid-step: his move waits for Resume
        Vector2 l_centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Engine.PointerDown(l_centre);
        // A 100-pixel drag is well past the tap threshold, so this is a right swipe towards the
        // exit.
        Engine.PointerUp(l_centre + Vector2.right * 100f);
        Assert.True(Engine.Click("PauseButton"));
        l_play.frames(120);
        // No level complete view appears during the paused frames; it appears only after Resume
        // and further frames.
        Assert.Null(l_play.view<LevelComplete>());
        l_play.click("ResumeButton");
        Assert.Null(l_play.view<PauseMenu>());
        l_play.frames(120);
        Assert.NotNull(l_play.view<LevelComplete>());
    }
}
