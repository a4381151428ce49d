/*
 * Reports TUT_MISSIONS2 through a static event when this object's collider is clicked.
 */
using UnityEngine;

public class TUT_MISSIONS2 : MonoBehaviour 
{
	//list.
	public delegate void TutorialMissions2(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialMissions2 tutorialMissions2;
	
	//events.
	void OnMouseDown()
	{
		// With no subscribers, the click is ignored.
		if(tutorialMissions2!=null)tutorialMissions2(TutorialManager.TUTORIAL_TYPES.TUT_MISSIONS2);
	}
}
