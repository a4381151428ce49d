// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): each event prints one line "[GameAnalytics] <kind> <args>".
using System;
using System.Globalization;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus { Start = 1, Complete = 2 }
	public enum GAResourceFlowType { Source = 1, Sink = 2 }
	public enum GAErrorSeverity { Info = 2, Error = 4 }

	public static class GameAnalytics
	{
		/// <summary>
		/// Events only go to the console here; the GameAnalytics SDK queues them and sends them to
		/// its servers.
		/// </summary>
		static void Print(string kind, params object[] args)
		{
			var parts = Array.ConvertAll(args, a => Convert.ToString(a, CultureInfo.InvariantCulture));
			Console.WriteLine("[GameAnalytics] " + kind + " " + string.Join(" ", parts));
		}

		public static void NewDesignEvent(string eventName) => Print("design", eventName);
		public static void NewDesignEvent(string eventName, float eventValue) => Print("design", eventName, eventValue);
		public static void NewProgressionEvent(GAProgressionStatus status, string progression01) => Print("progression", status, progression01);
		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
			=> Print("resource", flowType, currency, amount, itemType, itemId);
		public static void NewErrorEvent(GAErrorSeverity severity, string message) => Print("error", severity, message);
	}
}
