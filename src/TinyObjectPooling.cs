using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NOTE: how caching by name (instead of prefab instance id)
/// could cause issues if you have two prefabs with the same name in different folders
/// </summary>
public static class TinyObjectPooling
{
    #region Properties
    // DICTIONARIES ALLOW CACHING THINGS BY NAME ! yay.
    private static Dictionary<string, List<Component>> componentPools = new Dictionary<string, List<Component>>();
    /// <summary>
    /// Keyed by a name the caller supplies, not by the prefab. Spawn and Despawn must be given the
    /// same string.
    /// </summary>
    private static Dictionary<string, List<GameObject>> gameObjectPools = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Keyed by a caller-supplied name as well. A pooled entry that isn't the requested T comes
    /// back as null from Spawn&lt;T&gt;.
    /// </summary>
    private static Dictionary<string, List<TinyCmp>> tinyCmpPools = new Dictionary<string, List<TinyCmp>>();
    #endregion

    public static Transform objectPoolsTransform;

    #region Public Methods

    /// <summary>
    /// For initialization
    /// </summary>
    public static void Initialize()
    {
    }
    /// <summary>
    /// USE THIS TO SPAWN COMPONENTS FROM UNITY GO PREFABS!
    /// 
    /// Gets available clone from pool (if there are any)
    /// Retains spawned clone name to track name per instance and allow caching
    /// </summary>
    public static T Spawn<T>(T prefab, Vector3 pos) where T : Component
    {
        return Spawn(prefab, pos, Quaternion.identity);
    }

    public static T Spawn<T>(T prefab, Vector3 pos, Quaternion rot) where T : Component
    {
        // The lookup key is the prefab's name. Clones made here are renamed to that same name, so
        // Despawn(instance.name) files them back under this key.
        string lookup = prefab.name;

        Component instance = null;
        // No pool under this name means nothing was despawned with it yet, so a fresh clone is
        // made.
        if (componentPools.TryGetValue(lookup, out List<Component> cachedObjects))
        {
            if (cachedObjects.Count > 0)
            {
                // If we have a cached object, activate it and setup its transform
                instance = cachedObjects.Dequeue();

                // A pooled clone whose object was destroyed compares equal to null in Unity.
                // Spawning again moves on to the next pooled entry or a fresh clone.
                if (instance == null || instance.transform == null)
                    return Spawn(prefab, pos, rot);

                // A reused clone still holds its last transform, so it is placed again before
                // being activated.
                Transform t = instance.transform;
                t.position = pos;
                t.rotation = rot;
            }
            else
            {
                // The helper defaults asSpawned to true, so this clone is not put straight back
                // into the pool.
                instance = Instantiate(prefab, pos, rot);
            }
        }
        else
        {
            instance = Instantiate(prefab, pos, rot);
        }

        // Not all instance has correct transform state.
        // but are already active when instantiated
        // this trigger sets the component active in correct
        // transform state
        if (instance)
            instance.gameObject.SetActive(true);

        // Pools hold plain Components, so the result is cast back to the prefab's type.
        return instance as T;
    }
    /// <summary>
    /// Spawns the prefab at the origin with no parent, pooled under the prefab's name.
    /// </summary>
    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.name, Vector3.zero, Quaternion.identity, null);
    }
    /// <summary>
    /// USE THIS TO SPAWN GAMEOBJECTS FROM UNITY GO PREFABS!
    /// Gets available clone from pool (if there are any)
    /// </summary>
    public static GameObject Spawn(GameObject prefab, string name, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        GameObject instance = null;
        // The key is the name argument, not the prefab's name. Unity's "(Clone)" suffix on new
        // clones does not affect pooling here.
        if (gameObjectPools.TryGetValue(name, out List<GameObject> cachedObjects))
        {
            if (cachedObjects.Count > 0)
            {
                // If we have a cached object, activate it and setup its transform
                instance = cachedObjects.Dequeue();

                Transform t = instance.transform;
                // worldPositionStays is false, but position and rotation are then set in world
                // space, so the clone ends up exactly at pos and rot.
                t.SetParent(parent, false);
                t.position = pos;
                t.rotation = rot;
            }
            else
            {
                instance = Instantiate(prefab, pos, rot, parent);
            }
        }
        else
        {
            instance = Instantiate(prefab, pos, rot, parent);
        }

        // Not all instance has correct transform state.
        // but are already active when instantiated
        // this trigger sets the component active in correct
        // transform state
        if (instance)
            instance.gameObject.SetActive(true);

        return instance;
    }
    /// <summary>
    /// USE THIS TO SPAWN TINYCMPS!
    /// Gets available clone from pool (if there are any)
    /// NOTE: Turns the cmp GO active again
    /// </summary>
    public static TinyCmp Spawn<T>(string tinyCmpName, GameObject prefab = null) where T : TinyCmp, new()
    {
        T instance = null;
        if (tinyCmpPools.TryGetValue(tinyCmpName, out List<TinyCmp> cachedObjects))
        {
            if (cachedObjects.Count > 0)
            {
                // If we have a cached object, activate it and setup its transform
                instance = cachedObjects.Dequeue() as T;
            }
            else
            {
                // A new T creates its own object through Spawn, from the prefab when one is given.
                instance = new T();
                if (prefab == null)
                    instance.Spawn();
                else
                    instance.Spawn(prefab);
            }
        }
        else
        {
            instance = new T();
            if (prefab == null)
                instance.Spawn();
            else
                instance.Spawn(prefab);
        }

        // Null when a pooled entry under this name is not a T. Nothing is activated then.
        if (instance != null)
            instance.gameObject.SetActive(true);

        return instance;
    }

    /// <summary>
    /// USE THIS TO DESPAWN COMPONENTS! puts it back in pool
    /// </summary>
    public static void Despawn(Component instance)
    {
        if (TinyLogger.SanityCheck(instance != null))
        {
            // Pooled objects stay inactive until Spawn turns them on again.
            instance.gameObject.SetActive(false);

            // The key is the clone's current name. Renaming a clone after spawning moves it to a
            // different pool.
            string key = instance.name;
            if (componentPools.TryGetValue(key, out List<Component> cachedObjects))
            {
                // The Contains check keeps a double Despawn from adding the same object twice,
                // which would hand it out to two callers.
                if (!cachedObjects.Contains(instance))
                    cachedObjects.Add(instance);
            }
            else //New pool
            {
                cachedObjects = new List<Component>();
                cachedObjects.Add(instance);
                // Add cannot throw here, because this branch runs only when the key is absent.
                componentPools.Add(key, cachedObjects);
            }
        }
    }
    /// <summary>
    /// USE THIS TO DESPAWN GAME OBJECTS! puts it back in pool
    /// </summary>
    public static void Despawn(GameObject instance, string name)
    {
        if (TinyLogger.SanityCheck(instance != null))
        {
            instance.gameObject.SetActive(false);

            if (gameObjectPools.TryGetValue(name, out List<GameObject> cachedObjects))
            {
                if (!cachedObjects.Contains(instance))
                    cachedObjects.Add(instance);
            }
            else //New pool
            {
                cachedObjects = new List<GameObject>();
                cachedObjects.Add(instance);
                gameObjectPools[name] = cachedObjects;
            }
        }
    }
    /// <summary>
    /// USE THIS TO DESPAWN TINY CMPS! puts it back in pool
    /// </summary>
    public static void Despawn(TinyCmp instance, string name)
    {
        if (TinyLogger.SanityCheck(instance != null))
        {
            instance.gameObject.SetActive(false);

            if (tinyCmpPools.TryGetValue(name, out List<TinyCmp> cachedObjects))
            {
                if (!cachedObjects.Contains(instance))
                    cachedObjects.Add(instance);
            }
            else //New pool
            {
                cachedObjects = new List<TinyCmp>();
                cachedObjects.Add(instance);
                tinyCmpPools[name] = cachedObjects;
            }
        }
    }
    /// <summary>
    /// Fills cache count number of instances
    /// </summary>
    public static T[] SpawnFill<T>(T prefab, Vector3 pos, Quaternion rot, int count, bool asSpawned = false) where T : Component
    {
        // A count of zero gives an empty array. A negative count throws when the array is created.
        T[] instances = new T[count];
        for (int i = 0; i < count; i++)
        {
            // With asSpawned false (the default here), every clone goes straight into the pool
            // inactive, which pre-warms it.
            instances[i] = Instantiate(prefab, pos, rot, asSpawned);
        }
        return instances;
    }

    /// <summary>
    /// Used for prefabs (that since they are prefabs needs name correction)
    /// </summary>
    private static T Instantiate<T>(T prefab, Vector3 pos, Quaternion rot, bool asSpawned = true) where T : Component
    {
        T instance = UnityEngine.Object.Instantiate(prefab, pos, rot);
        // Unity names clones "Name(Clone)". Restoring the prefab name makes the Despawn key match
        // the Spawn lookup.
        instance.name = prefab.name;
        if (!asSpawned)
            Despawn(instance);
        return instance;
    }
    private static GameObject Instantiate(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent)
    {
        GameObject instance = UnityEngine.Object.Instantiate(prefab, pos, rot, parent);
        return instance;
    }
    #endregion

    #region Delayed Despawn
    /// <summary>
    /// Returns the coroutine so the caller can stop it before the delay ends.
    /// </summary>
    public static Coroutine DespawnDelay(Component component, float time)
    {
        return MonoBehaviorUtility.StartCR(DespawnDelayCR(component, time));
    }
    private static System.Collections.IEnumerator DespawnDelayCR(Component component, float time)
    {
        yield return new WaitForSeconds(time);
        // Skips clones destroyed during the delay and clones already inactive, for example ones
        // despawned earlier.
        if (component != null && component.gameObject.activeSelf)
            Despawn(component);
    }
    #endregion

    /// <summary>
    /// May not be safe to call this a lot in terms of system performance
    /// Predicate like :
    /// TinyObjectPooling.DestroyAll(s => s.gameObject.name.Contains("Corpse"));
    /// </summary>
    public static void DestroyAll(System.Predicate<Component> match)
    {
        foreach (var kvp in componentPools)
        {
            var cmpPool = kvp.Value;
            if (cmpPool == null)
                continue;

            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // entry into slot i.
            for (int i = 0; i < cmpPool.Count; )
            {
                var cmp = cmpPool[i];
                // Destroyed entries stay in the list and are never passed to match. Only component
                // pools are searched.
                if (cmp != null && match(cmp))
                {
                    TinyRes.DestroyIt(cmp.gameObject);
                    cmpPool.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }
    }
}
