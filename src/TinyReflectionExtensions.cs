using System;
using System.Collections.Generic;

/// <summary>
/// Type tests used when walking a definition file's fields.
/// </summary>
public static class TinyReflectionExtensions
{
	/// <summary>
	/// True when t is T, derives from it or implements it.
	/// </summary>
	public static bool IsA<T>(this Type t)
	{
		return typeof(T).IsAssignableFrom(t);
	}

	/// <summary>
	/// The element type of an array or of a generic sequence (List&lt;T&gt;, IEnumerable&lt;T&gt;);
	/// null for anything else.
	/// </summary>
	public static Type GetSqeuenceElementType(this Type t)
	{
		if (t.IsArray)
		{
			return t.GetElementType();
		}
		if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))
		{
			return t.GetGenericArguments()[0];
		}
		foreach (Type i in t.GetInterfaces())
		{
			if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
			{
				return i.GetGenericArguments()[0];
			}
		}
		return null;
	}
}
