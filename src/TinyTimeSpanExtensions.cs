using System;

/// <summary>
/// Extensions for the TimeSpan data type.
/// </summary>
public static class TinyTimeSpanExtensions
{
	/// <summary>
	/// A countdown as hours, minutes and seconds: "2:05:09", or "5:09" under an hour. Whole days
	/// count as hours (26:00:00), and a span already past shows "0:00".
	/// </summary>
	public static string ToHMSTimeLeftString(this TimeSpan ts)
	{
		if (ts < TimeSpan.Zero)
		{
			ts = TimeSpan.Zero;
		}
		int hours = (int)ts.TotalHours;
		if (hours > 0)
		{
			return string.Format("{0}:{1:00}:{2:00}", hours, ts.Minutes, ts.Seconds);
		}
		return string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds);
	}

	/// <summary>
	/// The localized text of the token with the time left put in its {0}, e.g. "Unlocks in 5:09".
	/// </summary>
	public static string ToHMSTimeLeftStringLocalized(this TimeSpan ts, string token)
	{
		return TinyLoc.GetText(token).Formatted(ts.ToHMSTimeLeftString());
	}
}
