using System;
using System.Globalization;

public static class Utils {

	// Suffix of each power of 1000: 1K = 1000, 1M = 1000K ... after T come aa, ab ... zz
	private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

	/// <summary>
	/// Big number text shown on the counters: below 1000 the whole number, above it at most three
	/// digits and two decimals with the suffix of its power of 1000 (1234 is "1.23K").
	/// </summary>
	public static string ParseNumber(double number)
	{
		if (double.IsNaN (number) || double.IsInfinity (number)) {
			return "0";
		}

		string sign = number < 0 ? "-" : string.Empty;
		number = Math.Abs (number);

		if (number < 1000d) {
			return sign + Math.Floor (number).ToString ("0", CultureInfo.InvariantCulture);
		}

		int power = 0;
		while (number >= 1000d) {
			number /= 1000d;
			power++;
		}

		// Keeps 2 decimals without rounding up to the next power (999.999K stays 999.99K); the rounding to 6
		// places first drops the division's binary error (36.73K would be 36.7299... and show 36.72K)
		number = Math.Floor (Math.Round (number * 100d, 6)) / 100d;

		return sign + number.ToString ("0.##", CultureInfo.InvariantCulture) + GetSuffix (power);
	}

	private static string GetSuffix(int power)
	{
		if (power < suffixes.Length) {
			return suffixes [power];
		}

		int index = power - suffixes.Length;
		return ((char)('a' + (index / 26) % 26)).ToString () + ((char)('a' + index % 26)).ToString ();
	}

	/// <summary>
	/// Skill timers: "mm:ss", or "h:mm:ss" from one hour up.
	/// </summary>
	public static string FloatToTime(float seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds (Math.Max (0, Math.Ceiling (seconds)));

		if (time.TotalHours >= 1) {
			return string.Format ("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		return string.Format ("{0:00}:{1:00}", time.Minutes, time.Seconds);
	}

	/// <summary>
	/// Time left as "hh:mm:ss" (GoldVideo's countdown).
	/// </summary>
	public static string FloatToHours(this float seconds)
	{
		TimeSpan time = TimeSpan.FromSeconds (Math.Max (0, Math.Ceiling (seconds)));

		return string.Format ("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
	}
}
