/*
 * Shortcut extensions that forward from a Component or GameObject to the GameObject. They cover
 * activation, adding or fetching components, fetching the Animator, Collider2D or SpriteRenderer,
 * and destroying every component of a type across a hierarchy.
 */
using System;
using UnityEngine;

public static class TinyComponentExtensions
{
    /// <summary>
    /// Toggles the whole GameObject, not just this component's enabled flag.
    /// </summary>
    public static void SetActive<T>(this T Component, bool Value) where T : Component
    {
        Component.gameObject.SetActive(Value);
    }

    public static Component AddComponent(this Component c, Type componentType)
    {
        return c.gameObject.AddComponent(componentType);
    }

    public static T AddComponent<T>(this Component c) where T : Component
    {
        return c.gameObject.AddComponent<T>();
    }

    public static Component GetOrAddComponent(this Component c, Type componentType)
    {
        return c.gameObject.GetOrAddComponent(componentType);
    }

    public static T GetOrAddComponent<T>(this Component c) where T : Component
    {
        return c.gameObject.GetOrAddComponent<T>();
    }

    public static Animator GetAnimator(this Component This)
    {
        return This.GetComponent<Animator>();
    }

    public static Collider2D GetCollider(this Component This)
    {
        return This.GetComponent<Collider2D>();
    }
    
    public static Animator GetAnimator(this GameObject This)
    {
        return This.GetComponent<Animator>();
    }
    
    public static SpriteRenderer GetRenderer(this Component This)
    {
        return This.GetComponent<SpriteRenderer>();
    }
    
    public static SpriteRenderer[] GetRenderers(this Component This)
    {
	    // Searches this object and its active descendants; inactive ones are skipped because
	    // includeInactive is not passed.
	    return This.GetComponentsInChildren<SpriteRenderer>();
    }
    
    public static SpriteRenderer[] GetRenderers(this GameObject This)
    {
	    return This.GetComponentsInChildren<SpriteRenderer>();
    }
    
    public static SpriteRenderer GetRenderer(this GameObject This)
    {
        return This.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// activeSelf is the object's own flag, so this can be true while a parent is inactive.
    /// </summary>
    public static bool IsActive(this Component This)
    {
        return This.gameObject.activeSelf;
    }

	public static void ClearComponents<T>(this Component This) where T : Component
	{
		// Passing true includes inactive children, and the search includes this object itself.
		// Destroy takes effect later in the frame, so the components still exist right after this
		// call returns.
		foreach (T Child in This.GetComponentsInChildren<T> (true))
		{
			GameObject.Destroy(Child);
		}
	}
}
