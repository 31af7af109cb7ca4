/*
 * Helpers for sizing BoxCollider2D and CircleCollider2D and for building a box collider's
 * world-space bounds.
 */
using UnityEngine;

public static class TinyColliderExtensions 
{
	public static Vector2 GetExtents (this BoxCollider2D This)
	{
		Vector2 Extents = This.size * 0.5f;
		return Extents;
	}

	/// <summary>
	/// A null X or Y leaves that axis of the size unchanged.
	/// </summary>
	public static void SetSize (this BoxCollider2D This, float? X, float? Y)
	{
		Vector2 CurSize = This.size;
		if (X != null)
			CurSize.x = X.Value;
		if (Y != null)
			CurSize.y = Y.Value;
		This.size = CurSize;
	}

	public static Bounds GetWorldBounds (this BoxCollider2D Collider)
	{
		Bounds Box = new Bounds ();
		
		// Only the offset goes through the transform; the size is used unscaled, so the
		// transform's scale and rotation do not change the box.
		Vector3 Extent = Collider.size * 0.5f;
		Vector3 Center = Collider.transform.TransformPoint (Collider.offset);
		Box.max = Center + Extent;
		Box.min = Center - Extent;
		return Box;
	}
	
	public static void Set (this CircleCollider2D collider, float radius, Vector2 offset)
	{
		// A null collider is ignored.
		if (collider == null) {
			return;
		}
		
		collider.radius = radius;
		collider.offset = offset;
	}
}
