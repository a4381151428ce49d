// Stand-in for Unity Ads (UnityEngine.Advertisements): a rewarded video is ready per Engine.AdsReady (`ads on|off`);
// Show reports Finished on the next frame (printing "[Ads] video shown"), or Failed when no video is ready;
// the banner only prints that it is shown or hidden.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		[Flags] public enum DebugLevel { None = 0 }

		public static DebugLevel debugLevel;
		public static bool isSupported { get { return true; } }

		public static class Banner
		{
			public static void Show(string placementId) { Console.WriteLine("[Ads] banner shown"); }
			public static void Hide(bool destroy = false) { Console.WriteLine("[Ads] banner hidden"); }
		}

		public static bool IsReady() => Engine.AdsReady;
		public static bool IsReady(string placementId) => Engine.AdsReady;

		public static void Show(string placementId, ShowOptions showOptions)
		{
			bool ready = IsReady(placementId);
			Action handler = null;
			handler = () =>
			{
				Engine.OnFrame -= handler;
				if (ready) Console.WriteLine("[Ads] video shown");
				if (showOptions != null && showOptions.resultCallback != null)
					showOptions.resultCallback(ready ? ShowResult.Finished : ShowResult.Failed);
			};
			Engine.OnFrame += handler;
		}
	}
}
