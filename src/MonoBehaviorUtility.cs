using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour: a hidden host object, made on first use
/// (and again after its scene is gone), owns every coroutine started here.
/// </summary>
public class MonoBehaviorUtility : MonoBehaviour
{
	private static MonoBehaviorUtility _instance;

	private static MonoBehaviorUtility Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("MonoBehaviorUtility");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<MonoBehaviorUtility>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Frame time as the game's animations count it: zero while the game is paused.
	/// </summary>
	public static float dt { get { return Time.deltaTime; } }

	/// <summary>
	/// The game is paused while time is stopped.
	/// </summary>
	public static bool IsPaused() { return Time.timeScale == 0f; }
	public static bool NotPaused() { return !IsPaused(); }

	public static Coroutine StartCR(IEnumerator routine)
	{
		return Instance.StartCoroutine(routine);
	}

	/// <summary>
	/// A null handle is ignored, so callers may stop a coroutine that never started.
	/// </summary>
	public static void StopCR(Coroutine routine)
	{
		if (routine != null && _instance != null)
		{
			_instance.StopCoroutine(routine);
		}
	}

	/// <summary>
	/// Stops the coroutine and clears the caller's handle.
	/// </summary>
	public static void StopCR(ref Coroutine routine)
	{
		StopCR(routine);
		routine = null;
	}

	/// <summary>
	/// Calls func once the given seconds of game time have passed.
	/// </summary>
	public static Coroutine DelayedFunction(Action func, float delay)
	{
		return StartCR(DelayedFunctionCR(func, delay));
	}

	private static IEnumerator DelayedFunctionCR(Action func, float delay)
	{
		yield return new WaitForSeconds(delay);
		func();
	}
}
