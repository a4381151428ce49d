/*
 * While enabled, copies currency updates into this object's Text, formatted by Utils.ParseNumber.
 * If no Text was found, the first update unsubscribes instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class VirtualCurrencyText : MonoBehaviour {

	private Text vcText;

	// Use this for initialization
	void Start () {
		vcText = gameObject.GetComponent<Text>();
	}
	
	void UpdateText (int vc) {
		if(vcText != null) {
			vcText.text = Utils.ParseNumber(vc);
		} else {
			BackEndManager.OnVirtualCurrencyUpdate -= UpdateText;
		}
	}

	private void OnEnable() {
		BackEndManager.OnVirtualCurrencyUpdate += UpdateText;
	}

	private void OnDisable() {
		BackEndManager.OnVirtualCurrencyUpdate -= UpdateText;

	}
}
