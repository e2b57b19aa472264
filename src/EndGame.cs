using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the last level: the end of the story and a button back to the main menu.
/// </summary>
public class EndGame : View
{
    [SerializeField]
    private Button m_mainMenuButton;

    private event System.Action m_mainMenuAction = delegate {};

    //----------------------------------------------
    // Public Functions
    //----------------------------------------------
    public override void open()
    {
        m_mainMenuButton.onClick.AddListener(onMainMenuButton);
    }

    public override void close()
    {
        m_mainMenuButton.onClick.RemoveListener(onMainMenuButton);

        base.close();
    }

    public void addMainMenuAction(System.Action p_mainMenuAction)
    {
        this.m_mainMenuAction += p_mainMenuAction;
    }

    //----------------------------------------------
    // Private Functions
    //----------------------------------------------
    private void onMainMenuButton()
    {
        this.m_mainMenuAction?.Invoke();
    }
}
