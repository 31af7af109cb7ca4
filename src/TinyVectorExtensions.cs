using UnityEngine;

/// <summary>
/// Vector helpers: dropping z, and multiplying axis by axis.
/// </summary>
public static class TinyVectorExtensions
{
	public static Vector2 Vec2(this Vector3 This)
	{
		return new Vector2(This.x, This.y);
	}

	public static Vector2 Mult(this Vector2 This, Vector2 other)
	{
		return new Vector2(This.x * other.x, This.y * other.y);
	}
}
