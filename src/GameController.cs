using DG.Tweening;
using UnityEngine;

/// <summary>
/// Runs one level: builds the state controller, the map with its entities and the states, then
/// each frame reads the hunter's input, runs the current state, updates the entities, the
/// lightning and the cloud. Talks to the app and the HUD for pause, undo, revive and the level's
/// end.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// World units of one art pixel (64 pixels a tile); shake amounts are given in pixels.
    /// </summary>
    public const float PIXEL_SIZE = 1f / 64f;
    public const float SHAKE_TIME = 0.3f;

    [SerializeField]
    private MapController m_map;
    public MapController map { get { return m_map; } }

    [SerializeField]
    private Camera m_cam;
    public Camera cam { get { return m_cam; } }

    [SerializeField]
    private Lightening m_lightening;
    public Lightening lightening { get { return m_lightening; } }

    [SerializeField]
    private Cloud m_cloud;

    private GameStateController m_stateController;
    public GameStateController stateController { get { return m_stateController; } }

    private Player m_player;
    public Player player { get { return m_player; } }

    private ApplicationController m_appController;
    public ApplicationController appController { get { return m_appController; } }

    private GameHud m_hud;

    public TextAsset levelJson { get; private set; }

    /// <summary>
    /// This frame's SwipeDirection flags, 0 without input.
    /// </summary>
    public int inputDirection { get; private set; }

    // Frames left in the current move, and frames played in the level (the cloud scrolls by it).
    public int turnCount { get; set; }
    public int turnFrames { get; set; }

    // Tallies the app reads at the level's end.
    public int vampireKillCount { get; private set; }
    public int zombieKillCount { get; private set; }
    public int walkOnHeadCount { get; private set; }
    public bool crossCollected { get; private set; }

    private GameStateDefinition m_pausedState;
    private bool m_deathTurnSaved;
    private bool m_levelCompleted;
    private bool m_levelFailed;
    private Tweener m_shakeTween;

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public void initialize(ApplicationController p_controller, GameHud p_hud)
    {
        m_appController = p_controller;
        m_hud = p_hud;
        levelJson = m_appController.levelData.getCurrent();

        // Entities cache the state controller and the states cache the map and the player, so the
        // controller comes first and its states last.
        m_stateController = new GameStateController();
        m_map.initialize(this);
        turnFrames = m_map.level.turnFrames;
        m_stateController.initialize(this);

        m_lightening.initialize(this);
        m_cloud.initialize(this);

        m_hud.addUndoAction(undo);
        m_hud.addPauseAction(pause);

        m_stateController.setState(GameStateDefinition.PLAY);
    }

    public void setPlayer(Player p_player)
    {
        m_player = p_player;
    }

    /// <summary>
    /// Centres the camera on the level; row 0 of the level data is at y = height.
    /// </summary>
    public void setCameraBoundries(Level p_level)
    {
        m_cam.transform.position = new Vector3((p_level.width - 1) * 0.5f, (p_level.height + 1) * 0.5f, -10f);
    }

    /// <summary>
    /// Punches the camera by p_amount pixels; a running punch is completed first so the offsets
    /// don't stack.
    /// </summary>
    public void shake(Vector2 p_amount, Vector2 p_source)
    {
        if (m_shakeTween != null && m_shakeTween.IsActive())
        {
            m_shakeTween.Complete(true);
        }
        m_shakeTween = m_cam.transform.DOPunchPosition(p_amount * PIXEL_SIZE, SHAKE_TIME, 10, 1f, false);
    }

    /// <summary>
    /// The hunter died: he falls on while nothing holds him, then the death plays out.
    /// </summary>
    public void death()
    {
        // Only a move or a shot saves an undo point; a death in IDLE (walking into an enemy)
        // happens before any, where the hunter still stands at the turn's start.
        m_deathTurnSaved = m_stateController.current != GameStateDefinition.IDLE;
        if (m_map.canDeathDive(m_player.position))
        {
            m_stateController.setState(GameStateDefinition.DEATH_DIVE);
        }
        else
        {
            m_stateController.setState(GameStateDefinition.DEATH);
        }
    }

    /// <summary>
    /// Exit and Chaser call this on every check while it holds; only the first starts FINISH.
    /// </summary>
    public void levelComplete()
    {
        if (m_stateController.current != GameStateDefinition.FINISH)
        {
            m_stateController.setState(GameStateDefinition.FINISH);
        }
    }

    public void onLevelComplete()
    {
        if (m_levelCompleted)
        {
            return;
        }
        m_levelCompleted = true;
        m_appController.onLevelComplete();
    }

    public void onLevelFailure()
    {
        if (m_levelFailed)
        {
            return;
        }
        m_levelFailed = true;
        m_appController.onLevelFailure();
    }

    /// <summary>
    /// Back to the start of the last turn, if there is one. Not once the level is won or failed,
    /// nor while paused.
    /// </summary>
    public void undo()
    {
        if (m_levelCompleted || m_levelFailed || m_stateController.current == GameStateDefinition.FINISH
            || m_stateController.current == GameStateDefinition.PAUSE || m_map.getUndoCount() <= 0)
        {
            return;
        }
        m_map.undo();
        m_cloud.undo();
        closePrompt();
        m_stateController.setState(GameStateDefinition.IDLE);
        m_appController.playerData.undoCount++;
    }

    public void pause()
    {
        // FINISH is left alone: resuming would start it, and turn the hunter, a second time.
        if (m_stateController.current == GameStateDefinition.PAUSE || m_stateController.current == GameStateDefinition.FINISH
            || m_levelCompleted || m_levelFailed)
        {
            return;
        }
        m_pausedState = m_stateController.current;
        m_stateController.setState(GameStateDefinition.PAUSE);
        m_appController.onGamePaused();
    }

    public void resume()
    {
        if (m_stateController.current == GameStateDefinition.PAUSE)
        {
            m_stateController.setState(m_pausedState);
        }
    }

    /// <summary>
    /// The hunter back, alive, at the start of the turn he died in.
    /// </summary>
    public void revive()
    {
        if (m_deathTurnSaved)
        {
            m_map.undo();
            m_cloud.undo();
        }
        else
        {
            // Nothing was undone, so the enemy that killed him leaves its kill pose here.
            foreach (Entity l_enemy in m_map.enemyEntities)
            {
                l_enemy.killedPlayer = Vector2.zero;
            }
        }
        m_player.revive();
        m_levelFailed = false;
        closePrompt();
        m_stateController.setState(GameStateDefinition.IDLE);
    }

    public void openPrompt()
    {
        m_hud.openPrompt();
    }

    public void closePrompt()
    {
        m_hud.closePrompt();
    }

    public void animateCrossToHud(Vector2 p_position)
    {
        crossCollected = true;
        m_hud.showCross();
    }

    public void removeCrossFromContainer()
    {
        crossCollected = false;
        m_hud.hideCross();
    }

    public void addVampireKill()
    {
        vampireKillCount++;
    }

    public void removeVampireKill()
    {
        vampireKillCount--;
    }

    public void addZombieKill()
    {
        zombieKillCount++;
    }

    public void removeZombieKill()
    {
        zombieKillCount--;
    }

    public void addWalkOnHeadCount()
    {
        walkOnHeadCount++;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    void Update()
    {
        // The app instantiates the prefab and initializes it in one go; nothing runs before that.
        if (m_stateController == null)
        {
            return;
        }
        inputDirection = m_player.getInput();
        m_stateController.update();
        m_map.update();
        m_lightening.update();
        m_cloud.move();
    }

    void OnDestroy()
    {
        // The HUD may outlive the level (a restart reopens it), so it must not call back here.
        if (m_hud != null)
        {
            m_hud.removeUndoAction(undo);
            m_hud.removePauseAction(pause);
        }
    }
}
