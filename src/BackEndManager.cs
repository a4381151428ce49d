/*
 * Starts the game in scene 0. When InternetChecker first reports the connectivity, it logs the
 * player in (LoginController) if online and not already logged in from the other scene; once
 * logged in, or at once when offline or the login fails, it starts DataManager's service, which
 * loads the saved data; back from the other scene, the gold-while-away time starts again from then,
 * so no second gold screen is given. Each login then builds the store catalog and reads the balances.
 * SendEventVirtualCurrencyModified reads the player's gems and event points from PlayFab and
 * raises OnVirtualCurrencyUpdate and OnEventPointsUpdate with them.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class BackEndManager : MonoBehaviour {

	public delegate void VirtualCurrencyUpdateEvent(int vc);
	public static event VirtualCurrencyUpdateEvent OnVirtualCurrencyUpdate;
	public static event VirtualCurrencyUpdateEvent OnEventPointsUpdate;

	public static bool comingFromDifferentScene = false;
	public static bool areNotificationsActive = true;

	private bool hasGameStarted = false;

	void Awake () {
		InternetChecker.OnInternetInitializedEvent += OnInternetChecked;
		LoginController.OnLoginSuccess += OnLoginSuccess;
		LoginController.OnLoginFailed += StartGame;
	}

	void OnInternetChecked () {
		InternetChecker.OnInternetInitializedEvent -= OnInternetChecked;

		if (!InternetChecker.IsConnected ())
			StartGame ();
		else if (comingFromDifferentScene && PlayFabClientAPI.IsClientLoggedIn ())
			OnLoginSuccess (Global.GlobalVariables.UserID);
		else
			LoginController.Login ();
	}

	void OnLoginSuccess (string playFabId) {
		StartGame ();
		StoreController.BuildCatalog ();
		SendEventVirtualCurrencyModified ();
	}

	void StartGame () {
		if (hasGameStarted)
			return;
		hasGameStarted = true;
		// Back from the other scene, the time spent there was played: the gold while away starts again from now
		if (comingFromDifferentScene)
			Global.GlobalMethods.SaveCurrentTime (Global.GlobalMethods.GetCurrentTime ());
		comingFromDifferentScene = false;
		FindObjectOfType<DataManager> ().StartService ();
	}

	public static void TryInGameLogin () {
		LoginController.Login ();
	}

	public static void SendEventVirtualCurrencyModified () {
		PlayFabClientAPI.GetUserInventory (new GetUserInventoryRequest (), OnGetUserInventory, OnGetUserInventoryError);
	}

	static void OnGetUserInventory (GetUserInventoryResult result) {
		if (OnVirtualCurrencyUpdate != null)
			OnVirtualCurrencyUpdate (result.VirtualCurrency [StoreController.VC]);
		if (OnEventPointsUpdate != null)
			OnEventPointsUpdate (result.VirtualCurrency [StoreController.EP]);
	}

	static void OnGetUserInventoryError (PlayFabError error) {
		Debug.Log ("[BackEndManager] GetUserInventory error: " + error.ErrorMessage);
	}

	void OnDestroy () {
		InternetChecker.OnInternetInitializedEvent -= OnInternetChecked;
		LoginController.OnLoginSuccess -= OnLoginSuccess;
		LoginController.OnLoginFailed -= StartGame;
	}
}
