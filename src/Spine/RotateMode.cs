/*
 * Rotation modes: Tangent 0, Chain 1, ChainScale 2.
 */
namespace Spine {
	public enum RotateMode {
		Tangent, Chain, ChainScale 
	}
}
