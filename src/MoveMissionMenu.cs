/*
 * Moves the panel between a fixed on-screen position and one far to the right by setting its world
 * position. When a mission canvas is shown, it raises a static event carrying the TUT_MISSIONS2
 * tutorial step.
 */
using UnityEngine;

public class MoveMissionMenu : MonoBehaviour
{

	private bool isVisible;
	private Vector3 inside;
	private Vector3 outside;
	public bool isMissionCanvas;

	public delegate void TutorialMissions2 (TutorialManager.TUTORIAL_TYPES index);

	public static event TutorialMissions2 tutorialMissions2;


	// Use this for initialization
	public void Start ()
	{
		inside = new Vector3 (-2.55f, 94f, -2.55f);
		// One screen width plus five panel widths keeps the panel past the right edge.
		outside = new Vector3 (Screen.width + gameObject.GetComponent<RectTransform> ().rect.width * 5f, 94f, 0);
	}

	public bool SetVisible {
		get {
			return isVisible;
		}
		set {
			isVisible = value;
			if (isVisible) {
				gameObject.transform.position = inside;
				if (tutorialMissions2 != null && isMissionCanvas) {
					tutorialMissions2 (TutorialManager.TUTORIAL_TYPES.TUT_MISSIONS2);
				}
			} else {
				gameObject.transform.position = outside;
			}
		}
	}
}
