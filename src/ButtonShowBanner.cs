/*
 * Test button labelled Show Banner that shows the banner through AdsManager.
 */
using UnityEngine;

public class ButtonShowBanner : ButtonBase {

	void Start () {
		SetText ("Show Banner");
	}

	public override void OnClicked() {
		TalroDor.Ads.AdsManager.instance.ShowBanner ();
	}

}
