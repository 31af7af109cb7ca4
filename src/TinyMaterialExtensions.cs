using UnityEngine;

/// <summary>
/// Extensions for materials.
/// </summary>
public static class TinyMaterialExtensions
{
	/// <summary>
	/// Sets the alpha of this material's color.
	/// </summary>
	/// <param name="This"></param>
	/// <param name="Value"></param>
	public static void SetAlpha(this Material This, float Value)
	{
		// Color is a struct, so it is copied, changed and written back, since changing the copy
		// alone would leave the material as it was.
		Color col = This.color;
		col.a = Value;
		This.color = col;
	}
}
