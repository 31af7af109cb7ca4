using UnityEngine;

/// <summary>
/// Extensions for the Vector3 struct.
/// </summary>
public static class TinyVector3Extensions
{
	/// <summary>
	/// The vector moved by the offset; a Vector2 offset leaves z as it is.
	/// </summary>
	public static Vector3 AddOffset(this Vector3 This, Vector3 Offset)
	{
		return This + Offset;
	}

	public static Vector3 AddOffset(this Vector3 This, float X, float Y, float Z = 0f)
	{
		return new Vector3(This.x + X, This.y + Y, This.z + Z);
	}

	/// <summary>
	/// A random point within plus or minus the extents around this one on X and Y; Z is kept.
	/// </summary>
	public static Vector3 RandomXYOffset(this Vector3 This, Vector3 Extents)
	{
		return new Vector3(This.x + Random.Range(-Extents.x, Extents.x), This.y + Random.Range(-Extents.y, Extents.y), This.z);
	}

	public static Vector3 SetX(this Vector3 This, float X) { return new Vector3(X, This.y, This.z); }
	public static Vector3 SetY(this Vector3 This, float Y) { return new Vector3(This.x, Y, This.z); }
	public static Vector3 SetZ(this Vector3 This, float Z) { return new Vector3(This.x, This.y, Z); }
	public static Vector3 AddX(this Vector3 This, float X) { return new Vector3(This.x + X, This.y, This.z); }
	public static Vector3 AddY(this Vector3 This, float Y) { return new Vector3(This.x, This.y + Y, This.z); }

	/// <summary>
	/// The vector with Y moved by the amount.
	/// </summary>
	public static Vector3 ModY(this Vector3 This, float Amount) { return new Vector3(This.x, This.y + Amount, This.z); }

	/// <summary>
	/// X and Y as a Vector2.
	/// </summary>
	public static Vector2 Vec2(this Vector3 This) { return new Vector2(This.x, This.y); }
}
