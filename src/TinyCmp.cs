/*
 * Base for plain, non-MonoBehaviour UI components that wrap one GameObject and its Transform.
 * Static helpers load prefabs from the UI/Components resource folder and spawn them through object
 * pooling. Subclasses record widget depths in _initialDepths so SetDepthOffset can shift them as a
 * group. LocalizationChanged refreshes every TinyLabel below the transform, inactive ones
 * included.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class TinyCmp {
    protected static PRIDALIN.ArenaStars.GameDef GameDefinition { get { return PRIDALIN.ArenaStars.ArenaStars.GameDefinition; } }
    public GameObject gameObject = null;
    public Transform transform = null;
    /// <summary>
    /// Recorded depth per widget. SetDepthOffset always adds to this base, so offsets do not
    /// accumulate: 5 then 3 leaves a widget recorded at 10 at depth 13.
    /// </summary>
    protected Dictionary<UIWidget, int> _initialDepths = new Dictionary<UIWidget, int>();
    /// <summary>
    /// Creates an empty GameObject at the scene root.
    /// </summary>
    public void Spawn() {
        gameObject = new GameObject();
        transform = gameObject.transform;
    }
    /// <summary>
    /// Instantiates at the origin with no rotation and no parent.
    /// </summary>
    public void Spawn(GameObject prefab) {
        gameObject = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        transform = gameObject.transform;
    }
    /// <summary>
    /// No-op in the base class; subclasses supply their own release.
    /// </summary>
    public virtual void Destroy() {
    }
    public T[] GetComponentsInChildren<T>() {
        return gameObject.GetComponentsInChildren<T>();
    }
    public virtual void LocalizationChanged(eTinyLocLanguage newLanguage) {
        if (transform) {
            // Passing true includes inactive labels.
            var texts = transform.GetComponentsInChildren<TinyLabel>(true);
            for (int i = 0; i < texts.Length; i++) {
                texts[i].LocalizationChanged();
            }
        }
    }
    public virtual void SetDepthOffset(int offset) {
        foreach (var widget in _initialDepths.Keys) {
            widget.depth = _initialDepths[widget] + offset;
        }
    }
    /// <summary>
    /// Destroys each component, then empties the list; a null list is ignored.
    /// </summary>
    public static void CleanupTinyCmpList<T>(List<T> list) where T : TinyCmp {
        if (list != null) {
            for (int i = 0; i < list.Count; i++) {
                list[i].Destroy();
            }
            list.Clear();
        }
    }
    /// <summary>
    /// Keeps all count instances alive at the same time, then destroys them in reverse order of
    /// creation. A count of zero or less does nothing.
    /// </summary>
    public static void PreloadTinyCmps<T>(Func<T> spawnFunc, int count) where T : TinyCmp {
        Stack<T> tinyCmps = new Stack<T>();
        for (int i = 0; i < count; i++) {
            var newCmp = spawnFunc.Invoke();
            tinyCmps.Push(newCmp);
        }
        while (tinyCmps.Count > 0) {
            var destroingCmp = tinyCmps.Pop();
            destroingCmp.Destroy();
        }
    }

    /// <summary>
    /// Logs an error and returns null when the resource is missing.
    /// </summary>
    public static GameObject GetPrefabOfName(string name) {
        string path = "UI/Components/" + name;
        GameObject prefab = TinyRes.LoadRes<GameObject>(path);
        if (prefab == null) {
            Debug.LogError("[TinyCmp] -- Error loading prefab of name: " + name +
                           " at path:" + path);
        }
        return prefab;
    }
    /// <summary>
    /// The prefab is passed by ref so the first call loads it into the caller's field and later
    /// calls skip the load.
    /// </summary>
    public static GameObject ObjFromPrefab(ref GameObject prefab,
     string name, Transform parent) {
        GameObject gameObject = null;
        if (prefab == null) {
            prefab = GetPrefabOfName(name);
        }
        if (prefab != null) {
            gameObject = TinyObjectPooling.Spawn(prefab, name,
             Vector3.zero, Quaternion.identity, parent);
        }
        return gameObject;
    }
    public static T ObjFromPrefab<T>(ref GameObject prefab,
     string name, Transform parent) where T : TinyCmp, new() {
        T cmp = null;
        if (prefab == null) {
            prefab = GetPrefabOfName(name);
        }
        if (prefab != null) {
            cmp = (T)TinyObjectPooling.Spawn<T>(name, prefab);
            if (parent != null) {
                // Passing false keeps the component's local position, rotation and scale under the
                // new parent.
                cmp.transform.SetParent(parent, false);
            }
        }
        return cmp;
    }
}
