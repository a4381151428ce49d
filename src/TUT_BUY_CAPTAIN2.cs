/*
 * Clicking this object's collider reports TUT_BUY_CAPTAIN2 to the subscribers of the static event.
 */
using UnityEngine;

public class TUT_BUY_CAPTAIN2 : MonoBehaviour 
{
	//list.
	public delegate void TutorialBuyCaptain2(TutorialManager.TUTORIAL_TYPES index);
	/// <summary>
	/// Static, so it is shared by every instance of this component.
	/// </summary>
	public static event TutorialBuyCaptain2 tutorialBuyCaptain2;
	
	//events.
	void OnMouseDown()
	{
		if(tutorialBuyCaptain2!=null)tutorialBuyCaptain2(TutorialManager.TUTORIAL_TYPES.TUT_BUY_CAPTAIN2);
	}
}
