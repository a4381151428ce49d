/*
 * The cloud save window of the options. Init wires the options' upload and download buttons: each,
 * online and logged in, shows the loading overlay and raises OnUploadToCloudEvent or
 * OnDownloadFromCloudEvent, which DataManager handles; offline it shows the no-internet popup.
 * When DataManager reports the outcome, the window opens with the matching text until its close
 * button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;

public class CloudSync : MonoBehaviour {

	public delegate void CloudEvent();
	public static event CloudEvent OnUploadToCloudEvent;
	public static event CloudEvent OnDownloadFromCloudEvent;

	public Text infoText;
	public Button closeButton;

	private bool isWaiting = false;

	public void Init (Button uploadButton, Button downloadButton) {
		uploadButton.onClick.AddListener (Upload);
		downloadButton.onClick.AddListener (Download);
		closeButton.onClick.AddListener (() => gameObject.SetActive (false));

		DataManager.OnDataUploadSucceded += () => ShowResult (40);
		DataManager.OnDataUploadFailed += () => ShowResult (41);
		DataManager.OnDataDownloadSucceded += () => ShowResult (42);
		DataManager.OnDataDownloadFailed += () => ShowResult (43);

		gameObject.SetActive (false);
	}

	void Upload () {
		if (InternetChecker.IsConnected (true) && PlayFabClientAPI.IsClientLoggedIn () && OnUploadToCloudEvent != null) {
			isWaiting = true;
			BuyConfirmation.ShowLoading (true);
			OnUploadToCloudEvent ();
		}
	}

	void Download () {
		if (InternetChecker.IsConnected (true) && PlayFabClientAPI.IsClientLoggedIn () && OnDownloadFromCloudEvent != null) {
			isWaiting = true;
			BuyConfirmation.ShowLoading (true);
			OnDownloadFromCloudEvent ();
		}
	}

	void ShowResult (int textID) {
		if (!isWaiting)
			return;
		isWaiting = false;
		BuyConfirmation.ShowLoading (false);
		infoText.text = LM.GetText (Global.GlobalConstants.T_OPTIONS, textID);
		gameObject.SetActive (true);
	}
}
