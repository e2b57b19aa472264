using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menus' game service button: opens the game service menu and closes it again from its close
/// button or from the owning view (Escape).
/// </summary>
public class GameServiceButton : MonoBehaviour
{
    [SerializeField]
    private Button m_button;

    private ApplicationController m_controller;

    private GameServiceMenu m_menu;
    public bool menuOpen { get { return m_menu != null; } }

    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_button.onClick.AddListener(openGameServiceMenu);
    }

    public void closeGameServiceMenu()
    {
        m_menu.removeCloseAction(closeGameServiceMenu);
        m_menu = null;
        m_controller.viewController.close(ViewDefinition.GAME_SERVICE_MENU);
    }

    private void openGameServiceMenu()
    {
        if (menuOpen)
            return;

        m_menu = m_controller.viewController.open(ViewDefinition.GAME_SERVICE_MENU) as GameServiceMenu;
        m_menu.addCloseAction(closeGameServiceMenu);
    }
}
