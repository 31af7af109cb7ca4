using UnityEngine;

/// <summary>
/// Random helpers on top of UnityEngine.Random.
/// </summary>
public static class TinyRandom
{
	/// <summary>
	/// True or false with even odds.
	/// </summary>
	public static bool Bool()
	{
		return Random.value < 0.5f;
	}
}
