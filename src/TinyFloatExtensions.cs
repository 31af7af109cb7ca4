using UnityEngine;
using System;

public static class TinyFloatExtensions 
{
	/// <summary>
	/// Rounds floating point value to nearest pixel. Useful to round world position of the camera to nearest pixel.
	/// </summary>
	/// <param name="pixelsPerUnit">Pixels per unit in your current project.</param>
	public static float RoundToNearestPixel(this float value, float pixelsPerUnit) 
	{
		// With 16 pixels per unit, 1.03 becomes round(16.48) / 16 = 1.0.
		return Mathf.Round(value * pixelsPerUnit) / pixelsPerUnit;
	}

	public static long ToInt64(this float value)
	{
		try
		{
			// Convert.ToInt64 rounds halves to even: 2.5 gives 2.
			return Convert.ToInt64(value);
		}
		catch (OverflowException)
		{
			Debug.LogError(value + " is outside the range of the Int64 type.");
			// NaN also throws here and maps to Int64.MaxValue.
			return (value < 0 ? Int64.MinValue : Int64.MaxValue);
		}
	}

	/// <summary>
	/// Takes in a value that is in degrees and converts it to a unit vector
	/// </summary>
	public static Vector2 AngleToDirection(this float value)
	{
		//convert to radians
		float RadianAngle = value * Mathf.Deg2Rad;
		
		//Calculate new vector
		return new Vector2
		{
			x = Mathf.Sin(RadianAngle),
			y = Mathf.Cos(RadianAngle),
		};
	}

	/// <summary>
	/// Rounds the angle to the nearest multiple of the given interval.
	/// </summary>
	/// <returns>The angle rounded to the interval.</returns>
	/// <param name="value">Value.</param>
	/// <param name="angleClamp">Angle clamp.</param>
	public static float ClampAngle(this float value, float angleClamp)
	{
		// 47 with an interval of 15 gives 45; an interval of 0 gives NaN.
		return Mathf.Round(value / angleClamp) * angleClamp;
	}

	/// <summary>
	/// Rounds the value to the given interval.
	/// </summary>
	/// <returns>The to interval.</returns>
	/// <param name="value">Value to round.</param>
	/// <param name="interval">Interval.</param>
	public static float RoundToInterval(this float value, float interval)
	{
		// The remainder keeps the sign of value: 7 at interval 5 gives 5, 8 gives 10, and -7 gives
		// -5.
		float remainder = value % interval;
		float closest = Mathf.Round(remainder / interval) * interval;
		
		return value - remainder + closest;
	}

	/// <summary>
	/// Returns the inverse of a 0-1 float point value.
	/// </summary>
	public static float Inverse01(this float value)
	{
		// 0.25 gives 0.75; inputs outside 0-1 end at 0 or 1.
		return Mathf.Clamp01(1 - value);
	}

	/// <summary>
	/// Returns the angle value wrapped into the 0-360 range.
	/// </summary>
	public static float WrapAngle(this float value)
	{
		// -30 becomes 330 and 720 becomes 0; 360 itself wraps to 0.
		while (value < 0)
		{
			value += 360;
		}

		value %= 360;

		return value;
	}

	// --- Audio Mixer Helpers ---
	public static float DBToLinearVolume(this float value)
	{
		// -6 dB gives about 0.5 and -80 dB gives 0.0001.
		return Mathf.Pow(10, value/20f);
	}

	public static float LinearToDBVolume(this float value)
	{
		// The floor of 0.0001 keeps Log10 away from zero and negative values, so the result is
		// never below -80 dB.
		return (Mathf.Log10(Mathf.Max(value, 0.0001f)) * 20);
	}

	public static float RandFlip(this float value)
	{
		return TinyRandom.Bool() ? value : -value;
	}

	public static Vector3 V3(this float value)
	{
		return new Vector3(value, value, value);
	}

	public static Vector2 V2(this float value)
	{
		return new Vector2(value, value);
	}

	public static string ToStringFriendly(this float Value)
	{
		// Two decimals, using the current culture's decimal separator.
		return Value.ToString("0.00");
	}
}
