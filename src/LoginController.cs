/*
 * Logs the player in to PlayFab with the device id as custom id, creating the account on first
 * play. On success it stores the PlayFab id in PLAYFAB_ID, reads the display name from the account
 * info and raises OnLoginSuccess and OnPlayfabCallbackSuccess; on error it raises OnLoginFailed.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using Global;

public static class LoginController {

	public delegate void LoginSuccessEvent(string playFabId);
	public static event LoginSuccessEvent OnLoginSuccess;

	public delegate void LoginFailedEvent();
	public static event LoginFailedEvent OnLoginFailed;

	public delegate void PlayfabCallbackSuccessEvent(string message, PlayFabAPIMethods method);
	public static event PlayfabCallbackSuccessEvent OnPlayfabCallbackSuccess;

	public static void Login () {
		PlayFabClientAPI.LoginWithCustomID (new LoginWithCustomIDRequest {
			CustomId = SystemInfo.deviceUniqueIdentifier,
			CreateAccount = true
		}, OnLoginResult, OnLoginError);
	}

	static void OnLoginResult (LoginResult result) {
		Debug.Log ("[LoginController] Logged in. PlayfabID: " + result.PlayFabId);
		PlayerPrefs.SetString (GlobalConstants.PLAYFAB_ID, result.PlayFabId);
		PlayFabClientAPI.GetAccountInfo (new GetAccountInfoRequest (), OnAccountInfo, OnLoginError);
	}

	static void OnAccountInfo (GetAccountInfoResult result) {
		string displayName = result.AccountInfo.TitleInfo.DisplayName;
		GlobalVariables.UserName = string.IsNullOrEmpty (displayName) ? string.Empty : displayName;

		if (OnLoginSuccess != null)
			OnLoginSuccess (result.AccountInfo.PlayFabId);
		if (OnPlayfabCallbackSuccess != null)
			OnPlayfabCallbackSuccess ("Logged in", PlayFabAPIMethods.LoginWithCustomID);
	}

	static void OnLoginError (PlayFabError error) {
		Debug.Log ("[LoginController] Login error: " + error.ErrorMessage);
		if (OnLoginFailed != null)
			OnLoginFailed ();
	}
}
