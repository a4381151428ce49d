/*
 * Forwards a mouse click on this object's collider as TUT_BUY_CREW2 through a static event.
 */
using UnityEngine;

public class TUT_BUY_CREW2 : MonoBehaviour 
{	
	//list.
	public delegate void TutorialBuyCrew2(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialBuyCrew2 tutorialBuyCrew2;
	
	//events.
	void OnMouseDown()
	{
		if(tutorialBuyCrew2!=null)tutorialBuyCrew2(TutorialManager.TUTORIAL_TYPES.TUT_BUY_CREW2);
	}
}
