/*
 * Test button labelled Destroy Banner that removes the banner through the AdsManager instance.
 */
using UnityEngine;

public class ButtonDestroyBanner : ButtonBase {

		// Use this for initialization
		void Start () {
				SetText ("Destroy Banner");
		}


		
		public override void OnClicked() {
				TalroDor.Ads.AdsManager.instance.DestroyBanner ();
		}

}
