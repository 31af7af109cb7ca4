using System;
using UnityEngine;

/// <summary>
/// GameObject helpers: a component that is there or added, and switches that only act on a change.
/// </summary>
public static class TinyGameObjectExtensions
{
    public static Component GetOrAddComponent(this GameObject This, Type componentType)
    {
        var c = This.GetComponent(componentType);
        return c != null ? c : This.AddComponent(componentType);
    }

    public static T GetOrAddComponent<T>(this GameObject This) where T : Component
    {
        var c = This.GetComponent<T>();
        return c != null ? c : This.AddComponent<T>();
    }

    /// <summary>Sets the object active only when it is not so already.</summary>
    public static void SetActiveIfNot(this GameObject This, bool active)
    {
        if (This.activeSelf != active)
            This.SetActive(active);
    }

    /// <summary>Sets the component's object active only when it is not so already.</summary>
    public static void SetActiveIfNot(this Component This, bool active)
    {
        This.gameObject.SetActiveIfNot(active);
    }

    /// <summary>Enables the behaviour only when it is not so already.</summary>
    public static void SetEnabledIfNot(this Behaviour This, bool enabled)
    {
        if (This.enabled != enabled)
            This.enabled = enabled;
    }
}
