/*
 * Counts up from DateTime's zero value once a second through InvokeRepeating and shows unpadded
 * hours, minutes and seconds, such as "0:1:5".
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {

	private System.DateTime timer;

	private Text timerText;

	void Start() {
		timerText = transform.FindChild("Text").GetComponent<Text>();
		
		InvokeRepeating("AddSecond", 1, 1);
	}

	private void AddSecond() {
		timer = timer.AddSeconds(1);

		UpdateText();
	}

	private void UpdateText () {
		timerText.text = timer.Hour + ":" + timer.Minute + ":" + timer.Second;
	}
}
