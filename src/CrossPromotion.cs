/*
 * Keeps one persistent promotion controller that counts launches, downloads an XML config, builds
 * an AdUnit for each usable slot and picks one as popupAd for PopupController to show. Init starts
 * the download, the coroutine parses the reply, and parsing ends by calling SelectCurrentSlot.
 * Launch count, last reset time and a rolling counter persist in PlayerPrefs, so the chosen slot
 * rotates across launches, and the field defaults below stay in force when the download fails or
 * an attribute is absent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

public class CrossPromotion : MonoBehaviour {

	protected string gameIdentifier = "turnundeadmobile";
	protected string crossPromotionConfigFileURL = "http://www.studio.example/interchange/crosspromotion/xml/";
	protected string moreRalnozoURL = "http://www.studio.example/";
	
	protected int frequency = 1;
	protected int startSessionThreshold = 1;
	protected int resetPeriod = 24;
	
	protected int currentSession;
	protected int rollingCounter;
	protected int currentSlotId = -1;
	
	protected bool crossPromotionDisplayed = false;
	public bool crossPromotionCurrentlyDisplayed = false;
	
	public List<AdUnit> units = new List<AdUnit>();
	public AdUnit popupAd;
	
	public static CrossPromotion instance;

	void Awake() {
		
		// The first instance initializes and survives scene loads; any later copy destroys its
		// whole GameObject.
		if (!instance) {
			Init ();
			instance = this;
			DontDestroyOnLoad (gameObject);
		}
		else {
			Destroy (gameObject);
		}
	}	

	void Init() {
		
		// Set Session Count
		currentSession = PlayerPrefs.GetInt("crossPromotionSessionNumber", 0);
		// currentSession keeps the value read before this increment, so the first launch is
		// session 0.
		PlayerPrefs.SetInt("crossPromotionSessionNumber", currentSession + 1);
		PlayerPrefs.Save ();
		
		// Determine Platform
		string platform = "ios";

		if (Application.platform == RuntimePlatform.Android) {
			platform = "play";
			moreRalnozoURL = "https://play.google.com/store/apps/developer?id=Ralnozo";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			platform = "ios";
			moreRalnozoURL = "https://itunes.apple.com/developer/ralnozo/id568079484";
		}
		
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
		
		// The timestamp makes each request URL differ; the reply is handled by
		// WaitForXMLFileRequest.
		StartCoroutine(WaitForXMLFileRequest(new WWW (crossPromotionConfigFileURL + "?app=" + gameIdentifier + "&type=" + platform + "&t=" + timestamp)));
	}
	
	IEnumerator WaitForXMLFileRequest(WWW www) {

		yield return www;
		
		if(string.IsNullOrEmpty(www.error)) { // success
			LoadCrossPromotionParameters(www.text);
		}
		else { // error
			Debug.LogFormat("Cross-promotion Error {0}", www.error);
		}
	}
	
	void LoadCrossPromotionParameters(string data) {
		
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(data);
		
		// PARSE CROSSPROMOTION
		XmlNodeList crossPromotionItems = xmlDoc.GetElementsByTagName("crossPromotion");
		XmlNode crossPromotionItem = null;
		
		// Only the first crossPromotion element is read; if there is none, all three defaults
		// stay.
		if(crossPromotionItems.Count > 0) {
			crossPromotionItem = crossPromotionItems.Item(0);
		}
		
		if(crossPromotionItem != null && crossPromotionItem.Attributes.GetNamedItem("frequency") != null) {
			// int.Parse throws on a non-numeric value, which stops the rest of parsing, including
			// slot selection.
			frequency = int.Parse(crossPromotionItem.Attributes.GetNamedItem("frequency").Value);
		}
		
		if(crossPromotionItem != null && crossPromotionItem.Attributes.GetNamedItem("start") != null) {
			startSessionThreshold = int.Parse(crossPromotionItem.Attributes.GetNamedItem("start").Value);
		}		

		if(crossPromotionItem != null && crossPromotionItem.Attributes.GetNamedItem("reset") != null) {
			resetPeriod = int.Parse(crossPromotionItem.Attributes.GetNamedItem("reset").Value);
		}	
		
		// PARSE SLOTS
		XmlNodeList slotItems = xmlDoc.GetElementsByTagName("slot");

		foreach (XmlNode slotItemNode in slotItems) {
			
			// Slots lacking either image or url are skipped without creating a unit.
			if(slotItemNode.Attributes.GetNamedItem("image") != null && slotItemNode.Attributes.GetNamedItem("url") != null) {
				
				// The unit is attached before the filters below, so a skipped slot still leaves a
				// component that is not in units.
				AdUnit unit = gameObject.AddComponent<AdUnit>();
				unit.Init(slotItemNode.Attributes.GetNamedItem("url").Value, slotItemNode.Attributes.GetNamedItem("image").Value);
				
				if(slotItemNode.Attributes.GetNamedItem("urlScheme") != null) {
					unit.urlScheme = slotItemNode.Attributes.GetNamedItem("urlScheme").Value;
				}
				
				if(slotItemNode.Attributes.GetNamedItem("packageName") != null) {
					unit.packageName = slotItemNode.Attributes.GetNamedItem("packageName").Value;
				}
				
				// IsGameInstalled returns false for every input, so this filter never skips a
				// slot.
				if(IsGameInstalled(unit.urlScheme, unit.packageName))
					continue;
				
				if(unit.packageName == "com.ralnozo." + gameIdentifier)
					continue;
				
				unit.Load();
				
				units.Add(unit);
			}
		}
		
		SelectCurrentSlot ();
	}
	
	
	void SelectCurrentSlot() {
		
		// This holds the time of the last counter reset, since it is only rewritten when a reset
		// happens.
		int lastSessionTime = PlayerPrefs.GetInt("crossPromotionLastSessionTime", 0);

		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
		int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
		
		int secondsSinceReset = timestamp - lastSessionTime;
		
		// A frequency of 0 or less skips selection and also avoids a modulo by zero; with start 1
		// and frequency 3, sessions 1, 4 and 7 qualify.
		if(frequency > 0 && ((currentSession - startSessionThreshold) % frequency) == 0 && currentSession >= startSessionThreshold) {
			
			// resetPeriod is in hours; once that many hours pass since the last reset, the
			// rotation restarts at slot 0.
			if(secondsSinceReset >= (resetPeriod * 3600)) {
				PlayerPrefs.SetInt("crossPromotionLastSessionTime", timestamp);
				
				rollingCounter = 0;
			}
			else {
				// The -1 default makes a first increment give 0; otherwise the counter advances
				// one slot per qualifying session.
				rollingCounter = PlayerPrefs.GetInt("crossPromotionRollingCounter", -1) + 1;
			}

			PlayerPrefs.SetInt("crossPromotionRollingCounter", rollingCounter);

			if(units.Count > 0) {
				// Counter 4 with 3 units gives slot 1; with no units currentSlotId stays -1 and
				// nothing is shown.
				currentSlotId = rollingCounter % units.Count;
			}
		}

		if (currentSlotId >= 0) {
			popupAd = units [currentSlotId];
			// Starts another image download for the chosen unit; PopupController waits until its
			// image is set.
			popupAd.Load();
		}
		
		PlayerPrefs.Save ();
	}
	
	public void SetCrossPromotionDisplayed(bool value) {
		crossPromotionDisplayed = value;
	}
	
	public bool GetCrossPromotionDisplayed() {
		return crossPromotionDisplayed;
	}
	
	public bool IsGameInstalled(string urlScheme, string packageName) {
		return false;
	}

	public void OpenMoreRalnozo() {
		if (moreRalnozoURL != null)
			Application.OpenURL (moreRalnozoURL);
	}
}
