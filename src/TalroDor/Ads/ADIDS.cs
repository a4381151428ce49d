/*
 * The ad placement IDs that AdsManager holds, set in the inspector.
 */
using UnityEngine;

namespace TalroDor.Ads
{
		[System.Serializable]
		public class ADIDS {

			public string banner = "banner";
		}
}
