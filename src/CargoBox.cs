/*
 * A clickable pickup that joins the reset list on Start. A click plays a sound, leaves the list,
 * destroys itself, adds one box to Warehouse, then raises the pickup and tutorial events in that
 * order.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class CargoBox : MonoBehaviour, IReseteable {

	public delegate void CarBoxGetEvent();
	public static event CarBoxGetEvent OnCargoBoxPickedUp;

	public delegate void TutorialFirstBoxDrop2(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialFirstBoxDrop2 tutorialFirstBoxDrop2;
	
	void Start () {
		DataManager.ReseteableObjects.Add(this);
	}

	void OnMouseDown() {
		AudioManager.instance.PlaySFX(AudioManager.SFX.PickUp);

		// Leaving the reset list before Destroy keeps a later reset pass from reaching this object
		// once it is gone.
		DataManager.ReseteableObjects.Remove(this);
		Destroy(this.gameObject);
		Warehouse.AddBox();
		if(OnCargoBoxPickedUp != null)
			OnCargoBoxPickedUp();
		if(tutorialFirstBoxDrop2 != null)
			tutorialFirstBoxDrop2(TutorialManager.TUTORIAL_TYPES.TUT_WAREHOUSE1BOX2);
	}

	void OnDestroy() {
		DataManager.ReseteableObjects.Remove(this);
	}

	public void Reset() {
		if(this.gameObject != null) {
			Destroy(this.gameObject);
		}
	}
}
