using UnityEngine;

/// <summary>
/// Extensions for the Vector2 struct.
/// </summary>
public static class TinyVector2Extensions
{
	/// <summary>
	/// The vector moved by the offset.
	/// </summary>
	public static Vector2 AddOffset(this Vector2 This, Vector2 Offset)
	{
		return This + Offset;
	}

	public static Vector2 SetX(this Vector2 This, float X) { return new Vector2(X, This.y); }
	public static Vector2 SetY(this Vector2 This, float Y) { return new Vector2(This.x, Y); }
	public static Vector2 AddX(this Vector2 This, float X) { return new Vector2(This.x + X, This.y); }
	public static Vector2 AddY(this Vector2 This, float Y) { return new Vector2(This.x, This.y + Y); }

	/// <summary>
	/// Component-wise product.
	/// </summary>
	public static Vector2 Mult(this Vector2 This, Vector2 Other) { return new Vector2(This.x * Other.x, This.y * Other.y); }

	/// <summary>
	/// X negated or kept, with even odds.
	/// </summary>
	public static Vector2 RandomFlipX(this Vector2 This) { return TinyRandom.Bool() ? new Vector2(-This.x, This.y) : This; }

	/// <summary>
	/// The midpoint between this point and End, pushed Offset units off the line between them, in
	/// the perpendicular direction turned by Rotation degrees: the control point of a curved path.
	/// </summary>
	public static Vector2 MidPointRandOffset(this Vector2 This, Vector2 End, float Offset, float Rotation)
	{
		Vector2 mid = (This + End) * 0.5f;
		Vector2 dir = (End - This).normalized;
		Vector2 perpendicular = new Vector2(-dir.y, dir.x);
		Vector3 turned = Quaternion.Euler(0f, 0f, Rotation) * new Vector3(perpendicular.x, perpendicular.y, 0f);
		return mid + new Vector2(turned.x, turned.y) * Offset;
	}
}
