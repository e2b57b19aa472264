/*
 * Swaps one additively loaded scene for another behind a fade. The coroutine plays the transition
 * in, waits the fade time, unloads the previous scene (none on the first call), frees unused
 * assets, runs the unloaded callback, loads the new scene additively and makes it active, then
 * plays the transition out, runs the loaded callback and hides the overlay one second later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour
{

    private string m_scene;

    private Action m_sceneUnloaded;
    private Action m_sceneLoaded;

    private ApplicationController m_controller;
    private ViewController m_viewController;

    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_viewController = m_controller.viewController;
    }

    public void loadScene(string p_scene, Action p_sceneUnloaded, Action p_sceneLoaded)
    {
        // Callbacks are stored in fields, so a second call before the coroutine reaches them
        // replaces them.
        m_sceneUnloaded = p_sceneUnloaded;
        m_sceneLoaded = p_sceneLoaded;

        StartCoroutine(loadScene(p_scene));
    }

    private IEnumerator loadScene(string p_scene)
    {
        m_viewController.enterTransition();

        yield return new WaitForSeconds(ViewController.TRANSITION_FADE_TIME);

        if (!string.IsNullOrEmpty(m_scene))
        {
            yield return SceneManager.UnloadSceneAsync(m_scene);
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();
        if (null != m_sceneUnloaded)
        {
            m_sceneUnloaded();
        }

        m_scene = p_scene;

        yield return SceneManager.LoadSceneAsync(m_scene, LoadSceneMode.Additive);
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(m_scene));

        m_viewController.exitTransition();
        if (null != m_sceneLoaded)
        {
            m_sceneLoaded();
        }

        yield return new WaitForSeconds(1f);
        m_viewController.transtionEnded();
    }
}
