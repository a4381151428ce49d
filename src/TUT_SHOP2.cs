/*
 * A click on this object's collider raises the static event with TUT_SHOP2 if anything has
 * subscribed.
 */
using UnityEngine;

public class TUT_SHOP2 : MonoBehaviour 
{
	//list.
	public delegate void TutorialShop2(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialShop2 tutorialShop2;
	
	//events.
	void OnMouseDown()
	{
		if(tutorialShop2!=null)tutorialShop2(TutorialManager.TUTORIAL_TYPES.TUT_SHOP2);
	}
}
