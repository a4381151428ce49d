/*
 * Keeps connectivity in a static flag set by a native-plugin callback, which also raises
 * OnInternetInitializedEvent on each report. Static helpers read that flag and can spawn the popup
 * prefab that Start stores.
 */
using UnityEngine;

using VoxelBusters.NativePlugins;

public class InternetChecker : MonoBehaviour {

	public delegate void InternetInitializedEvent();
	public static event InternetInitializedEvent OnInternetInitializedEvent;
	
	private bool isAlreadyInitialized = false;

	[Header("Configuration")]
	public GameObject popUp;
	private static GameObject popUpGO;

	private static bool isInternetActive = false;

	void Awake() {
		// Subscribing in Awake puts the handler in place before Initialise in Start can report a
		// status.
		NetworkConnectivity.NetworkConnectivityChangedEvent += SetInternetAviability;
	}

	void Start () {
		NPBinding.NetworkConnectivity.Initialise();
		popUpGO = popUp;
	}

	void SetInternetAviability(bool status) {
		isInternetActive = status;
		if (OnInternetInitializedEvent != null)
			OnInternetInitializedEvent();
	}

	public static bool IsConnected(bool showPopUp = false) {	
		if(showPopUp == true && isInternetActive == false) {
			Object.Instantiate(popUpGO);
		}
		
		return isInternetActive;
	}

	// Shows the no-internet popup whatever the connection (e.g. online but not logged in), unless one is already open
	public static void ForceShowPopup() {
		if(Object.FindObjectOfType<InternetPopup>() == null) {
			Object.Instantiate(popUpGO);
		}
	}
}
