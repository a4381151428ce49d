/*
 * Holds the ad IDs and shows or removes the banner through Unity Ads; the scene keeps one, reached
 * through instance.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace TalroDor.Ads
{
		public class AdsManager : MonoBehaviour {

			public static AdsManager instance;

			public ADIDS adIds = new ADIDS ();

			void Awake () {
				instance = this;
			}

			public void ShowBanner () {
				Advertisement.Banner.Show (adIds.banner);
			}

			public void DestroyBanner () {
				Advertisement.Banner.Hide (true);
			}
		}
}
