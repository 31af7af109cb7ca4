using System;
using UnityEngine;

/// <summary>
/// Extensions for the GameObject class.
/// </summary>
public static class TinyGameObjectExtensions
{
	/// <summary>
	/// The object's component of the type, added first when it has none.
	/// </summary>
	public static Component GetOrAddComponent(this GameObject This, Type componentType)
	{
		Component component = This.GetComponent(componentType);
		if (component == null)
			component = This.AddComponent(componentType);
		return component;
	}

	public static T GetOrAddComponent<T>(this GameObject This) where T : Component
	{
		T component = This.GetComponent<T>();
		if (component == null)
			component = This.AddComponent<T>();
		return component;
	}
}
