using UnityEngine;

/// <summary>
/// Extensions for the Transform class: one axis of its place or scale, and its object's active flag.
/// </summary>
public static class TinyTransformExtensions
{
	public static void SetLocalX(this Transform This, float x)
	{
		var p = This.localPosition;
		p.x = x;
		This.localPosition = p;
	}

	public static void SetLocalY(this Transform This, float y)
	{
		var p = This.localPosition;
		p.y = y;
		This.localPosition = p;
	}

	/// <summary>
	/// The local y this transform would take (in its parent's space) to stand level with the other
	/// transform's world position.
	/// </summary>
	public static float LocalYRelativeTo(this Transform This, Transform other)
	{
		Transform parent = This.parent;
		return parent == null ? other.position.y : parent.InverseTransformPoint(other.position).y;
	}

	public static void SetLocalZ(this Transform This, float z)
	{
		var p = This.localPosition;
		p.z = z;
		This.localPosition = p;
	}

	/// <summary>Places the transform at the point in the world; no point leaves it where it is.</summary>
	public static void SetPosition(this Transform This, Vector3? position)
	{
		if (position.HasValue)
			This.position = position.Value;
	}

	public static void SetScaleX(this Transform This, float x)
	{
		var s = This.localScale;
		s.x = x;
		This.localScale = s;
	}

	/// <summary>Puts the transform back at its parent's origin, unturned and at scale 1.</summary>
	public static void Reset(this Transform This)
	{
		This.localPosition = Vector3.zero;
		This.localRotation = Quaternion.identity;
		This.localScale = Vector3.one;
	}

	/// <summary>
	/// Activates or deactivates the transform's game object.
	/// </summary>
	public static void SetActive(this Transform This, bool Active)
	{
		This.gameObject.SetActive(Active);
	}

	/// <summary>
	/// Switches the transform's game object over and back again, so it ends as it was and its
	/// components see a disable and an enable (or the other way round), which makes them refresh.
	/// </summary>
	public static void GoodOldDoubleToggle(this Transform This)
	{
		bool active = This.gameObject.activeSelf;
		This.gameObject.SetActive(!active);
		This.gameObject.SetActive(active);
	}

	/// <summary>
	/// Sets one coordinate of the world position.
	/// </summary>
	public static void SetX(this Transform This, float X) { This.position = new Vector3(X, This.position.y, This.position.z); }
	public static void SetY(this Transform This, float Y) { This.position = new Vector3(This.position.x, Y, This.position.z); }

	/// <summary>
	/// Moves the transform along its local Y by the amount.
	/// </summary>
	public static void IncLocalY(this Transform This, float amount)
	{
		This.SetLocalY(This.localPosition.y + amount);
	}

	/// <summary>
	/// The bounds, given in this transform's space, in world space.
	/// </summary>
	public static Bounds TransformBounds(this Transform This, Bounds bounds)
	{
		return bounds.TransformBounds(This);
	}

	/// <summary>
	/// Scales the transform up by growth and back over popTime (TinyCR.Pop).
	/// </summary>
	public static Coroutine Pop(this Transform This, float popTime = 0.1f, float growth = 0.1f)
	{
		return TinyCR.Pop(This, popTime, growth);
	}
}
