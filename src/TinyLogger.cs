using UnityEngine;

/// <summary>
/// Checks the code makes about its own state.
/// </summary>
public static class TinyLogger
{
    /// <summary>Logs an error when the condition fails, and hands the condition back.</summary>
    public static bool SanityCheck(bool condition, string message = "Sanity check failed")
    {
        if (!condition)
        {
            Debug.LogError("[TinyLogger] -- " + message);
        }
        return condition;
    }
}
