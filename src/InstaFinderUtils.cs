/*
 * Indexes every component under a GameObject by owner name plus component type name, then hands
 * out typed references by key. Dic fills the dictionary that Set reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class InstaFinderUtils {
    public static void Dic(GameObject obj, out Dictionary<string, Component> components)
    {
        // Renames obj in place, so a root named "Enemy (Clone)" yields keys like
        // "Enemy_Transform".
        obj.name = obj.name.Replace("(Clone)", string.Empty).Replace(" ", string.Empty);
        components = new Dictionary<string, Component>();
        var childrenComponents = obj.GetComponentsInChildren<Component>(true);

        int childrenCount = childrenComponents.Length;
        for (int i = 0; i < childrenCount; i++)
        {
            Component comp = childrenComponents[i];
            var nameType = comp.GetType().Name;
            var key = comp.name + "_" + nameType;
            components[key] = comp;
        }
    }

    public static void Set<T>(ref T obj, string key, Dictionary<string, Component> components) where T : Component
    {
        Component component;
        if (!components.TryGetValue(key, out component))
        {
            Debug.LogError("[INSTAFINDER] -- Object: " + (obj != null ? obj.name : "null") + " Didn't have key in components: " + key);
        }
        // A missing key is only logged, and obj then becomes null.
        obj = component as T;
    }
}
