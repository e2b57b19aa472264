/// <summary>
/// The screens ViewController knows, each registered there with its prefab under Resources/Views.
/// </summary>
public enum ViewDefinition
{
    INTRO,
    MAIN_MENU,
    LEVEL_SELECTION,
    GAME_HUD,
    LEVEL_COMPLETE,
    LEVEL_FAILURE,
    PAUSE_MENU,
    END_GAME,
    REVIVE_MENU,
    POPUP,
    GAME_SERVICE_MENU
}
