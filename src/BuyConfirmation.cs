/*
 * The scene's purchase confirmation screen and loading overlay, reached through static methods.
 * ShowScreen opens the screen for an item id; Accept raises confirmBuy with that id, Cancel raises
 * cancelBuyEvent, and either closes the screen and forgets every subscriber of both events, so
 * each purchase subscribes anew. ShowLoading shows or hides the overlay that blocks the screen
 * while a request runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyConfirmation : MonoBehaviour {

	public delegate void ConfirmBuyEvent(int id);
	public static event ConfirmBuyEvent confirmBuy;

	public delegate void CancelBuyEvent();
	public static event CancelBuyEvent cancelBuyEvent;

	[Header("Confirmation screen")]
	public GameObject confirmationScreen;
	public Button acceptButton;
	public Button cancelButton;

	[Header("Loading")]
	public GameObject loadingScreen;

	private static BuyConfirmation instance;
	private int itemID;

	void Awake () {
		instance = this;
		acceptButton.onClick.AddListener (OnAccept);
		cancelButton.onClick.AddListener (OnCancel);
		confirmationScreen.SetActive (false);
		loadingScreen.SetActive (false);
	}

	public static void ShowScreen (bool show = true, int id = 0) {
		instance.itemID = id;
		instance.confirmationScreen.SetActive (show);
	}

	public static void ShowLoading (bool show = true) {
		instance.loadingScreen.SetActive (show);
	}

	void OnAccept () {
		ConfirmBuyEvent confirm = confirmBuy;
		Close ();
		if (confirm != null)
			confirm (itemID);
	}

	void OnCancel () {
		CancelBuyEvent cancel = cancelBuyEvent;
		Close ();
		if (cancel != null)
			cancel ();
	}

	void Close () {
		confirmationScreen.SetActive (false);
		confirmBuy = null;
		cancelBuyEvent = null;
	}
}
