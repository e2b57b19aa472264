/*
 * Shows the chosen promotion image as a fading popup with a dark overlay, frame and close button,
 * polling CrossPromotion every frame. The popup appears once, as soon as popupAd's image has
 * loaded, and the displayed flag blocks any repeat. Closing only sets the target opacity; Update
 * eases toward it and disables the images once faded out. Subscribers to closeAction hear of every
 * close.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupController : MonoBehaviour {

	/// <summary>
	/// The empty default delegate lets closeAction be invoked without subscribers.
	/// </summary>
	public event Action closeAction = delegate {};
	
	public GameObject overlay;
	public GameObject closeButton;
	public GameObject frame;
	
	protected string url = "http://www.studio.example";
	
	protected float opacity = 0f;
	protected float targetOpacity = 0f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if (CrossPromotion.instance == null)
			return;
		
		// With ads removed, a visible popup is hidden at once, without fading, and time scale is
		// reset to 1.
		if(AdsManager.instance.AreAdsRemoved()) {
			if(CrossPromotion.instance.crossPromotionCurrentlyDisplayed) {
				GetComponent<Image>().enabled = false;
				overlay.GetComponent<Image>().enabled = false;
				closeButton.GetComponent<Image>().enabled = false;
				frame.GetComponent<Image>().enabled = false;
				
				SetOpacity(0f);

				Time.timeScale = 1f;
				
				CrossPromotion.instance.crossPromotionCurrentlyDisplayed = false;
				
				closeAction();
			}
			return;
		}
		
		// If we should show a popup, show it!
		if(CrossPromotion.instance.GetCrossPromotionDisplayed() == false && CrossPromotion.instance.popupAd != null && CrossPromotion.instance.popupAd.image != null) {
			ShowPopup();
			url = CrossPromotion.instance.popupAd.url;
			CrossPromotion.instance.SetCrossPromotionDisplayed(true);
		}
		
		// If the image is visible
		if(GetComponent<Image>().enabled) {
			// Moves 20% of the way to the target each frame: a fade-in goes 0, 0.2, 0.36, 0.488,
			// and a fade-out from 1 drops below 0.05 after 14 frames.
			opacity = opacity + (targetOpacity - opacity) * 0.2f;
			
			// Hide if Necessary
			if(opacity < 0.05f && targetOpacity == 0f) {
				GetComponent<Image>().enabled = false;
				overlay.GetComponent<Image>().enabled = false;
				closeButton.GetComponent<Image>().enabled = false;
				frame.GetComponent<Image>().enabled = false;
				opacity = 0f;
			}
			
			SetOpacity(opacity);
		}
		
	}
	
	public void goToRalnozoGame() {
		Application.OpenURL (url);
		HidePopup ();
	}
	
	public void close() {
		HidePopup ();
	}
	
	void ShowPopup() {
		
		GetComponent<Image>().enabled = true;
		overlay.GetComponent<Image>().enabled = true;
		closeButton.GetComponent<Image>().enabled = true;
		frame.GetComponent<Image>().enabled = true;
		
		Texture2D tex = CrossPromotion.instance.popupAd.image;
		Image img = GetComponent<Image>();
		
		tex.filterMode = FilterMode.Point;
		// Uses 1 pixel per unit and a centred pivot; point filtering turns off smoothing when the
		// image is scaled.
		img.sprite = Sprite.Create (tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f), 1f);
		
		this.opacity = 0f;
		this.targetOpacity = 1f;
		SetOpacity (opacity);
		
		CrossPromotion.instance.crossPromotionCurrentlyDisplayed = true;
		
	}
	
	void HidePopup() {
		this.targetOpacity = 0f;
		CrossPromotion.instance.crossPromotionCurrentlyDisplayed = false;
		
		closeAction();
	}
	
	void SetOpacity(float value) {
		// The overlay peaks at 60% black while the image and frame reach full alpha.
		SetOverlayColor (new Color(0f, 0f, 0f, 0.6f * value));
		
		Image image = GetComponent<Image>();
		image.color = new Color(1f, 1f, 1f, 1f * value);
		// The close button only appears near full opacity, about 14 frames into a fade-in.
		if(value < 0.95f) {
			closeButton.GetComponent<Image>().enabled = false;
		}
		else {
			closeButton.GetComponent<Image>().enabled = true;
		}
		Image imgFrame = frame.GetComponent<Image>();
		
		imgFrame.color = new Color(1f, 1f, 1f, 1f * value);
	}

	void SetOverlayColor(Color color) {
		Image image = overlay.GetComponent<Image>();
		image.color = color;
	}
}
