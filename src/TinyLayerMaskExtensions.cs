using UnityEngine;

/// <summary>
/// Extensions for LayerMasks.
/// </summary>
public static class TinyLayerMaskExtensions
{
	/// <summary>
	/// Checks if the layer is in the given mask.
	/// </summary>
	/// <param name="mask">Mask.</param>
	/// <param name="layer">Layer.</param>
	public static bool IsInLayerMask (this LayerMask mask, int layer)
	{
		// Layer must be 0 to 31, because C# masks an int shift count to its low five bits, so
		// layer 32 tests the same bit as layer 0.
		return ( mask.value & ( 1 << layer ) ) != 0;
	}
	
	/// <summary>
	/// Checks if the object's layer is in the given mask.
	/// </summary>
	/// <param name="mask">Mask.</param>
	/// <param name="obj">Object.</param>
	public static bool IsInLayerMask (this LayerMask mask, GameObject obj)
	{
		// Same bit test as the int overload, using the object's layer.
		return ( mask.value & ( 1 << obj.layer ) ) != 0;
	}
}
