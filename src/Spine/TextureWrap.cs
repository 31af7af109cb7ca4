/*
 * Wrap modes: MirroredRepeat 0, ClampToEdge 1, Repeat 2.
 */
namespace Spine {
	public enum TextureWrap {
		MirroredRepeat,
		ClampToEdge,
		Repeat
	}
}
