using UnityEngine;

/// <summary>
/// The game's log calls, handed on to the engine's log.
/// </summary>
public static class TinyDebug
{
	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
