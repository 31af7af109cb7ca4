using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that has no MonoBehaviour of its own, on one object made on first use
/// (and made again if a scene change destroyed it).
/// </summary>
public class MonoBehaviorUtility : MonoBehaviour
{
    static MonoBehaviorUtility _instance;

    public static MonoBehaviorUtility instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("MonoBehaviorUtility");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<MonoBehaviorUtility>();
            }
            return _instance;
        }
    }

    static float? _dt;

    /// <summary>
    /// The frame's game time, as ArenaStars sets it each frame (the engine's frame time until it
    /// does); nothing passes while the game is paused.
    /// </summary>
    public static float dt
    {
        get { return IsPaused() ? 0f : (_dt ?? Time.deltaTime); }
        set { _dt = value; }
    }

    /// <summary>The game counts as paused while time is stopped.</summary>
    public static bool IsPaused()
    {
        return Time.timeScale <= 0f;
    }

    public static bool NotPaused()
    {
        return !IsPaused();
    }

    public static Coroutine StartCR(IEnumerator routine)
    {
        return instance.StartCoroutine(routine);
    }

    public static void StopCR(IEnumerator routine)
    {
        if (_instance != null && routine != null)
        {
            _instance.StopCoroutine(routine);
        }
    }

    public static void StopCR(Coroutine routine)
    {
        if (_instance != null && routine != null)
        {
            _instance.StopCoroutine(routine);
        }
    }

    /// <summary>Stops the coroutine and clears the caller's handle to it.</summary>
    public static void StopCR(ref Coroutine routine)
    {
        StopCR(routine);
        routine = null;
    }

    /// <summary>Calls the function once the delay in seconds has passed.</summary>
    public static Coroutine DelayedFunction(Action function, float delay)
    {
        return StartCR(DelayedFunctionCR(function, delay));
    }

    static IEnumerator DelayedFunctionCR(Action function, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        function.SafeInvoke();
    }
}
