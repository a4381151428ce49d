/*
 * Keeps a muted loading overlay until DataManager reports all data loaded, then two seconds later
 * restores saved mute settings and destroys it.
 */
using UnityEngine;
using Global;


public class LoadingScreen : MonoBehaviour {

	void Start(){
		transform.position = new Vector3 (0f,0f,120f);
		DataManager.OnAllDataLoaded   += DelaySceneActivation;
		AudioManager.instance.MuteAllSounds (true);
		AudioManager.instance.MuteMusic (true);

	}

	void DelaySceneActivation(){
		// Unsubscribes so a later event cannot schedule ActivateScene again.
		DataManager.OnAllDataLoaded   -= DelaySceneActivation;
		Invoke("ActivateScene",2f);
	}

	void ActivateScene(){
		AudioManager.instance.MuteAllSounds (GlobalVariables.isFXMuted);
		AudioManager.instance.MuteMusic (GlobalVariables.isMusicMuted);
		Destroy (gameObject);
	}
}
