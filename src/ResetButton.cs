using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prestige reset: its button turns the queued fame into fame and starts the run again
/// (every IReseteable object in DataManager goes back to its start).
/// </summary>
public class ResetButton : MonoBehaviour {

	public delegate void TutorialReset(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialReset tutorialReset;

	public static int numResets = 0;

	private Button resetButton;

	void Start () {
		resetButton = GetComponent<Button> ();
		resetButton.onClick.AddListener (ResetGame);
	}

	void ResetGame () {
		numResets++;

		DataManager.ResetObjects ();
		DataManager.SaveLocalPrefs ();

		if (tutorialReset != null) {
			tutorialReset (TutorialManager.TUTORIAL_TYPES.TUT_FIRST_RESET);
		}
	}
}
