/*
 * Raises a static event carrying TUT_ARTIFACTS1 whenever this object's collider is clicked, if
 * anything has subscribed.
 */
using UnityEngine;

public class TUT_ARTIFACTS1 : MonoBehaviour 
{
	//list.
	public delegate void TutorialArtifacts1(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialArtifacts1 tutorialArtifacts1;
	
	//events.
	void OnMouseDown()
	{
		if(tutorialArtifacts1!=null)tutorialArtifacts1(TutorialManager.TUTORIAL_TYPES.TUT_ARTIFACTS1);
	}
}
