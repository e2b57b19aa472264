/*
 * Plays a configurable sound when a pointer presses this object; the enter, exit and up handlers
 * do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler {
	
	private AudioManager m_audio;
	
	[SerializeField]
	private string m_buttonSound = "button-press";
	
	void Start () {
		m_audio = AudioManager.Instance;
	}
	
	// IPointerDownHandler
	public void OnPointerDown(PointerEventData data) {
		
		Button button = GetComponent<Button>();
		
		// A missing Button counts as playable, so plain objects also sound, while a
		// non-interactable Button stays silent.
		if (!button || button.interactable)
			m_audio.play(m_buttonSound,0);
	}
	
	//  IPointerUpHandler
	public void OnPointerUp(PointerEventData data) {
		return;
	}
	
	// IPointerExitHandler
	public void OnPointerExit(PointerEventData data) {
		return;
	}
	
	// IPointerEnterHandler
	public void OnPointerEnter(PointerEventData data) {
		return;
	}
}
