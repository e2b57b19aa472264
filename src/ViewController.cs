/*
 * Opens and closes UI views instantiated from Resources, and drives the full-screen transition
 * overlay. initialize maps each view definition to its prefab path. open instantiates a view under
 * the view canvas and records it, or returns the instance already recorded for that definition, so
 * each definition has at most one live view. close and closeImmediate call the matching close on
 * the view and forget it, and do nothing for views that are not open.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ViewController : MonoBehaviour
{
    /// <summary>
    /// Seconds SceneController waits after enterTransition before unloading the current scene.
    /// </summary>
    public const float TRANSITION_FADE_TIME = 1.2f;

    [SerializeField]
    private RectTransform m_viewCanvas;

    [SerializeField]
    private CanvasGroup m_transitionCanvas;
    [SerializeField]
    private Animator m_transitionAnimator;

    [SerializeField]
    private CanvasGroup m_promoPopup;
    public CanvasGroup promoPopup { get { return m_promoPopup; } }

    private ApplicationController m_controller;

    /// <summary>
    /// Views currently open, by definition. Entries are added in loadView and removed by close and
    /// closeImmediate.
    /// </summary>
    private Dictionary<ViewDefinition, string> m_views;
    private Dictionary<ViewDefinition, View> m_open;

    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_open = new Dictionary<ViewDefinition, View>();
        // A definition without an entry here makes loadView throw KeyNotFoundException.
        m_views = new Dictionary<ViewDefinition, string>();
        m_views.Add(ViewDefinition.INTRO, "Views/IntroScreen");
        m_views.Add(ViewDefinition.MAIN_MENU, "Views/MainMenu");
        m_views.Add(ViewDefinition.LEVEL_SELECTION, "Views/LevelSelection");
        m_views.Add(ViewDefinition.GAME_HUD, "Views/GameHud");
        m_views.Add(ViewDefinition.LEVEL_COMPLETE, "Views/LevelComplete");
        m_views.Add(ViewDefinition.LEVEL_FAILURE, "Views/LevelFailure");
        m_views.Add(ViewDefinition.PAUSE_MENU, "Views/PauseMenu");
        m_views.Add(ViewDefinition.END_GAME, "Views/EndGame");
        m_views.Add(ViewDefinition.REVIVE_MENU, "Views/ReviveMenu");
        m_views.Add(ViewDefinition.POPUP, "Views/Popup");
        m_views.Add(ViewDefinition.GAME_SERVICE_MENU, "Views/GameServiceMenu");
    }

    public View open(ViewDefinition p_definition)
    {
        View l_view = null;
        if (!m_open.ContainsKey(p_definition))
        {
            l_view = loadView(p_definition);
            // loadView has already recorded the view in m_open, so a repeated open inside this
            // call returns it instead of loading a second copy.
            l_view.open();
        }
        else
        {
            l_view = m_open[p_definition];
        }
        return l_view;
    }

    public void close(ViewDefinition p_definition)
    {
        if (m_open.ContainsKey(p_definition))
        {
            View l_view = m_open[p_definition];
            l_view.close();
            m_open.Remove(p_definition);
        }
    }

    public void closeImmediate(ViewDefinition p_definition)
    {
        if (m_open.ContainsKey(p_definition))
        {
            View l_view = m_open[p_definition];
            l_view.closeImmediate();
            m_open.Remove(p_definition);
        }
    }

    public void enterTransition()
    {
        m_transitionCanvas.gameObject.SetActive(true);
        // Blocking raycasts stops input from reaching the UI underneath while a scene loads.
        m_transitionCanvas.blocksRaycasts = true;
        m_transitionAnimator.Play("TransitionIn");
        SingletonBehaviour<AudioManager>.Instance.play("transition", 0);
    }

    public void exitTransition()
    {
        // Input is released as soon as the out animation starts. The overlay object stays active
        // until transtionEnded deactivates it.
        m_transitionCanvas.blocksRaycasts = false;
        m_transitionAnimator.Play("TransitionOut");
        SingletonBehaviour<AudioManager>.Instance.play("transition", 0);
    }

    public void transtionEnded()
    {
        m_transitionCanvas.gameObject.SetActive(false);
    }

    private IEnumerator exitTransitionWait()
    {
        AnimatorStateInfo l_state = m_transitionAnimator.GetCurrentAnimatorStateInfo(0);
        while (!l_state.IsName("Loading"))
        {
            yield return false;
        }
    }

    private View loadView(ViewDefinition p_definition)
    {
        RectTransform l_resource = Resources.Load<RectTransform>(m_views[p_definition]);
        RectTransform l_viewInstance = Instantiate(l_resource);
        // Passing false for worldPositionStays keeps the prefab's layout relative to the view
        // canvas.
        l_viewInstance.SetParent(m_viewCanvas, false);
        View l_view = l_viewInstance.GetComponent<View>();
        l_view.initialize(m_controller);
        m_open.Add(p_definition, l_view);
        return l_view;
    }
}
