/*
 * Holds one promoted entry's link, image address and optional app identifiers, and downloads its
 * image asynchronously into image, which stays null until a download finishes without error.
 */
using UnityEngine;
using System.Collections;

public class AdUnit : MonoBehaviour {

	public string url;
	public string imageUrl;
	public Texture2D image;
	public string urlScheme;
	public string packageName;

	public void Init(string url, string imageUrl) {
		this.url = url;
		this.imageUrl = imageUrl;
	}

	public void Load() {
		WWW www = new WWW(imageUrl);
		if(!string.IsNullOrEmpty(www.error)) // error
			Debug.LogFormat ("WWW ERROR {0}", www.error);
		StartCoroutine(LoadImage(www));
	}

	IEnumerator LoadImage(WWW www) {
		yield return www;

		if (www != null && string.IsNullOrEmpty (www.error))
			image = www.texture;
	}
}
