using UnityEngine;

/// <summary>
/// Extensions for the Transform class.
/// </summary>
public static class TinyTransformExtensions
{
	/// <summary>
	/// Activates or deactivates the transform's game object.
	/// </summary>
	public static void SetActive(this Transform This, bool Active)
	{
		This.gameObject.SetActive(Active);
	}

	/// <summary>
	/// Sets one coordinate of the world position.
	/// </summary>
	public static void SetX(this Transform This, float X) { This.position = new Vector3(X, This.position.y, This.position.z); }
	public static void SetY(this Transform This, float Y) { This.position = new Vector3(This.position.x, Y, This.position.z); }
}
