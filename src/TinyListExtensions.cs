using System;
using System.Collections.Generic;

/// <summary>
/// Lists and arrays used as queues and run over with a function.
/// </summary>
public static class TinyListExtensions
{
	/// <summary>Calls the function on each element; a null collection does nothing.</summary>
	public static void RunFuncOnAll<T>(this IList<T> This, Action<T> func)
	{
		if (This == null)
			return;
		for (int i = 0; i < This.Count; i++)
			func(This[i]);
	}

	/// <summary>
	/// Calls the function on each element in order, stopping after the first element for which
	/// stopWhen then holds; a null collection does nothing.
	/// </summary>
	public static void RunFuncOnAll<T>(this IList<T> This, Action<T> func, Func<T, bool> stopWhen)
	{
		if (This == null)
			return;
		for (int i = 0; i < This.Count; i++)
		{
			func(This[i]);
			if (stopWhen(This[i]))
				return;
		}
	}

	/// <summary>The first element that matches, or default when none does.</summary>
	public static T FindElement<T>(this IList<T> This, Func<T, bool> match)
	{
		for (int i = 0; i < This.Count; i++)
		{
			if (match(This[i]))
				return This[i];
		}
		return default(T);
	}

	public static void Foreach<T>(this IEnumerable<T> This, Action<T> func)
	{
		if (This == null)
			return;
		foreach (var item in This)
			func(item);
	}

	/// <summary>The last element, or default when the list is empty.</summary>
	public static T LastElement<T>(this IList<T> This)
	{
		return This.Count > 0 ? This[This.Count - 1] : default(T);
	}

	/// <summary>Takes the first element out of the list and hands it back, as a queue does.</summary>
	public static T Dequeue<T>(this List<T> This)
	{
		T first = This[0];
		This.RemoveAt(0);
		return first;
	}

	/// <summary>The element at the index held inside the list's range; default when the list is empty.</summary>
	public static T GetValueClampedAt<T>(this IList<T> This, int index)
	{
		if (This == null || This.Count == 0)
			return default(T);
		return This[index < 0 ? 0 : (index >= This.Count ? This.Count - 1 : index)];
	}

	/// <summary>Whether any element matches; a null list holds none.</summary>
	public static bool Contains<T>(this IList<T> This, Predicate<T> match)
	{
		if (This == null)
			return false;
		for (int i = 0; i < This.Count; i++)
			if (match(This[i]))
				return true;
		return false;
	}

	/// <summary>
	/// A random valid index; 0 for an empty list.
	/// </summary>
	public static int RandomIndex<T>(this IList<T> This)
	{
		return This.Count == 0 ? 0 : UnityEngine.Random.Range(0, This.Count);
	}

	/// <summary>
	/// GetValueClampedAt under the name other callers use.
	/// </summary>
	public static T ClampedElement<T>(this IList<T> This, int index)
	{
		return This.GetValueClampedAt(index);
	}
}
