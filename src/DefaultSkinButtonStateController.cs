/*
 * The button that puts the ship back in its own look: pressing it raises OnDefaultSkinChanged with
 * DEFAULT_ID, which SkinsManager handles; it can be pressed only while another skin is equipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultSkinButtonStateController : MonoBehaviour {

	public delegate void DefaultSkinChangedEvent(SkinsManager.SKINS_ID skinID);
	public static event DefaultSkinChangedEvent OnDefaultSkinChanged;

	private Button button;
	private ShipSkinController shipSkinController;

	void Awake () {
		button = GetComponent<Button> ();
		shipSkinController = GameObject.Find ("Game").GetComponent<ShipSkinController> ();
		button.onClick.AddListener (OnClicked);
		SkinsManager.OnSkinChanged += UpdateState;
	}

	void UpdateState () {
		button.interactable = shipSkinController.equippedSkinID != SkinsManager.SKINS_ID.DEFAULT_ID;
	}

	void OnClicked () {
		if (OnDefaultSkinChanged != null)
			OnDefaultSkinChanged (SkinsManager.SKINS_ID.DEFAULT_ID);
	}

	void OnDestroy () {
		SkinsManager.OnSkinChanged -= UpdateState;
	}
}
