// Stand-in for NGUI's NGUITools (the UI library, not the library itself): hierarchy helpers.
using UnityEngine;

public static partial class NGUITools
{
    /// <summary>The component on the object or the nearest object above it.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (var t = go.transform; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null) return c;
        }
        return null;
    }

    public static T FindInParents<T>(Transform trans) where T : Component { return trans != null ? FindInParents<T>(trans.gameObject) : null; }

    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject("GameObject");
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}
