/*
 * Gives ad components the ad IDs of whichever AdsManager the scene holds, searched anew on each
 * read.
 */
using UnityEngine;

namespace TalroDor.Ads
{
		public class AdBase : MonoBehaviour {

			public ADIDS adIds {
				get {
					return FindObjectOfType<AdsManager>().adIds;
				}
			}
		}
}
