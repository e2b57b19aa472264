/*
 * Base class for menus and popups: it stores the application controller, offers virtual open and
 * close hooks, and provides the shared popup in and out tweens. close destroys the GameObject
 * after a delay; closeImmediate destroys it at once.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class View : MonoBehaviour 
{

	public const float POPUP_ANIMATION_LENGTH = 0.5f;
	public const float POPUP_IN_SCALE = 2.0f;

	protected ApplicationController m_controller;

	public virtual void initialize(ApplicationController p_controller)
	{
		m_controller = p_controller;
	}
	
	public virtual void open()
	{
		
	}

	public virtual void close()
	{
        // The delay is the 0.5 second animation length plus 0.7, so the object is destroyed 1.2
        // seconds after close.
        StartCoroutine(close(POPUP_ANIMATION_LENGTH + 0.7f));
	}

	public virtual void closeImmediate()
	{
		Destroy(gameObject);
	}

	private IEnumerator close(float p_delay)
	{
		yield return new WaitForSeconds(p_delay);

		Destroy(gameObject);
	}

    protected void doPopupInAnimation(RectTransform p_content, CanvasGroup p_canvas, CanvasGroup p_background)
    {
        p_content.localScale = Vector3.one * POPUP_IN_SCALE;
        p_canvas.alpha = 0;
        p_background.alpha = 0;

        p_content.DOScale(1, POPUP_ANIMATION_LENGTH).SetEase(Ease.OutBack);
        p_canvas.DOFade(1, POPUP_ANIMATION_LENGTH);
        p_background.DOFade(1, POPUP_ANIMATION_LENGTH);
    }

    protected void doPopupOutAnimation(RectTransform p_content, CanvasGroup p_canvas, CanvasGroup p_background, System.Action onComplete)
    {
        p_content.DOScale(POPUP_IN_SCALE, POPUP_ANIMATION_LENGTH).SetEase(Ease.InBack);
        p_background.DOFade(0, POPUP_ANIMATION_LENGTH);
        // The completion callback is attached only to the content fade, which runs for the same
        // 0.5 seconds as the other two tweens.
        p_canvas.DOFade(0, POPUP_ANIMATION_LENGTH).OnComplete(()=> onComplete?.Invoke());
    }

    protected virtual void openRalnozoGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Ralnozo");
    }
}
