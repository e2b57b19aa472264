/*
 * Plays named clips through the shared AudioManager when these public methods are invoked.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour {
	
	public void playCoffinSound() {
		AudioManager.Instance.play("coffin-open",2);
	}

	public void playCuboySound() {
		AudioManager.Instance.play("cuboy",3);
	}
}
