/*
 * Dictionary helpers that treat null as empty and return a fallback for a missing key.
 */
using System.Collections.Generic;

public static class TinyDictionaryExtensions 
{
    public static bool IsNullOrEmpty<K, V>(this Dictionary<K, V> dic)
    {
        var result = dic == null || dic.Count == 0;
        return result;
    }

    public static V ValueOrDefault<K,V>(this Dictionary<K,V> dictionary, K key)
    {
        return dictionary.ValueOrDefault(key, default(V));
    }

    public static V ValueOrDefault<K,V>(this Dictionary<K,V> dictionary, K key, V defaultValue)
    {
        V value;
        // A missing key returns defaultValue; a null dictionary or null key still throws.
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }
}
