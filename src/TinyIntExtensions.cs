using UnityEngine;

/// <summary>
/// Extensions for the int data type.
/// </summary>
public static class TinyIntExtensions
{
	/// <summary>
	/// Lookup table for roman numerals.
	/// </summary>
	public static readonly string[] romanNumerals = new string[] { string.Empty, "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "X+"};

	#region UTILITY

	/// <summary>
	/// Wraps a value into the range from min to max, both inclusive.
	/// </summary>
	/// <param name="value">Value to wrap.</param>
	/// <param name="min">Minimum inclusive.</param>
	/// <param name="max">Maximum inclusive.</param>
	/// <returns>The wrapped value.</returns>
	public static int WrapInt(int value, int min, int max)
	{
		// Interval counts both ends, so min 1 and max 3 give 3 values. Callers must keep max at or
		// above min, or the interval is zero or negative.
		int interval = (max - min) + 1;
		
		if (value < min)
		{
			// C# % keeps the sign of the dividend, so values below min are first lifted by whole
			// intervals. Example: value -1, min 0, max 2 becomes 2; the extra +1 interval covers
			// exact multiples.
			value += interval * (((min - value) / interval) + 1);
		}
		
		// For min 0, max 2, a value of 5 gives 0 + 5 % 3 = 2.
		return min + (value - min) % interval;
	}
	
	/// <summary>
	/// Check if the animator name matches the identifier.
	/// </summary>
	/// <param name="i">The animator name identifier.</param>
	public static bool IsAnimatorName(this int i, string name)
	{
		// The name is hashed on every call, so a frequent check might cache the hash.
		return Animator.StringToHash(name) == i;
	}

	/// <summary>
	/// Checks if the int is between min and max, exclusively at max.
	/// </summary>
	/// <returns><c>true</c>, if range was ined, <c>false</c> otherwise.</returns>
	/// <param name="i">This int.</param>
	/// <param name="min">Minimum range inclusive.</param>
	/// <param name="max">Maximum range exclusive.</param>
	public static bool InRange (this int i, int min, int max)
	{
		return i >= min && i < max;
	}

	/// <summary>
	/// Converts an int to Roman numerals.
	/// </summary>
	/// <returns>The Roman numeral.</returns>
	/// <param name="amount">Amount.</param>
	public static string ToRomanNumerals(this int amount)
	{
		// Negative values clamp to index 0, the empty string; anything from 11 up clamps to "X+".
		amount = Mathf.Clamp (amount, 0, romanNumerals.Length - 1);
		return romanNumerals [amount];
	}


	/// <summary>
	/// Converts an int to a comma string, e.g.
	/// cash.ToCommaString() //301,231
	/// </summary>
	/// <returns>The comma string.</returns>
	/// <param name="amount">Amount.</param>
	public static string ToCommaString (this int amount)
	{
		// The "n0" format uses the current culture's group separator, so the comma can change
		// between locales.
		return string.Format("{0:n0}", amount);
	}
	
	/// <summary>
	/// Converts an int to a comma string with a leading plus sign
	/// when it is zero or positive, e.g. +301,231
	/// </summary>
	/// <returns>The signed comma string.</returns>
	/// <param name="amount">Amount.</param>
	public static string PlusMinusString (this int amount)
	{
		// Zero gets a plus sign, giving "+0". Negative values already carry a minus from the
		// number format.
		string plus = amount >= 0 ? "+" : string.Empty;
		return plus + ToCommaString(amount);
	}
	/// <summary>
	/// Converts a long to a comma string.
	/// </summary>
	/// <returns>The comma string.</returns>
	/// <param name="amount">Amount.</param>
	public static string ToCommaString (this long amount)
	{
		return string.Format("{0:n0}", amount);
	}

	/// <summary>
	/// Converts a long number to a string with a suffix
	/// according to what order of magnitude it is in (B,KB,MB,GB,TB).
	/// </summary>
	/// <param name="bytes">Bytes.</param>
	public static string ToMegabytes(this long bytes)
	{
		string[] suffix = { "B", "KB", "MB", "GB", "TB" };
		
		int i = 0;
		// Integer division drops the remainder, so 1536 bytes gives "1 KB" and the "#" in the
		// format never shows a decimal. The loop stops at TB, so larger sizes stay in TB.
		for (; bytes >= 1024 && i < suffix.Length - 1; i ++, bytes /= 1024);
		
		string formatted = (string.Format("{0:0.#} {1}", bytes, suffix[i]));
		return formatted;
	}
	/// <summary>
	/// Converts an unsigned long number to a string with a suffix
	/// according to what order of magnitude it is in (B,KB,MB,GB,TB).
	/// </summary>
	/// <param name="bytes">Bytes.</param>
	public static string ToMegabytes(this ulong bytes)
	{
		string[] suffix = { "B", "KB", "MB", "GB", "TB" };
		
		int i = 0;
		// Same steps as the signed overload: 3145728 gives "3 MB".
		for (; bytes >= 1024 && i < suffix.Length - 1; i ++, bytes /= 1024);
		
		string formatted = (string.Format("{0:0.#} {1}", bytes, suffix[i]));
		return formatted;
	}

	/// <summary>
	/// Converts an int to a date time object.
	/// </summary>
	/// <returns>The seconds to date time.</returns>
	/// <param name="seconds">Seconds.</param>
	public static System.DateTime UnixTimeSecondsToDateTime(this int seconds)
	{
		// Whole seconds are added to the shared epoch, and negative values give dates before it.
		return TinyStringExtensions.EpochTime.AddSeconds(seconds);
	}


	#endregion

}
