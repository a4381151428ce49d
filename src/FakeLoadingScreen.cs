/*
 * Loads scene 1 in the background while showing a localized percentage, waits half a second once
 * loading is done, then activates it and unloads scene 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FakeLoadingScreen : MonoBehaviour {

	public delegate void LevelLoadedEvent();
	public static event LevelLoadedEvent OnLevelLoadedEvent;

	public Text loadingText;
	private string localizedText;

	// Use this for initialization
	void Start () {
		localizedText = LM.GetText("UI",17); 
		StartCoroutine(LoadMainSceneAsync());
	}
	
	IEnumerator LoadMainSceneAsync(){
		AsyncOperation async = Application.LoadLevelAsync(1);
		async.allowSceneActivation = false;
		// Unity holds progress at 0.9 while activation is off, so the label reaches at most 90%.
		while(async.progress < 0.9f){
			yield return null;
			loadingText.text = localizedText+" " +(int)(async.progress*100)+"%";
		}
		yield return new WaitForSeconds(0.5f);
		async.allowSceneActivation = true;
		Application.UnloadLevel(0);
	}

	IEnumerator LoadMainScene(){
		yield return new WaitForEndOfFrame();

		Application.LoadLevel(1);
		Application.UnloadLevel(0);
		yield return null;
	}
}
