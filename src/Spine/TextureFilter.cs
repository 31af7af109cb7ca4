/*
 * Texture filter modes: Nearest, Linear and five mipmap variants, numbered 0 to 6.
 */
namespace Spine {
	public enum TextureFilter {
		Nearest,
		Linear,
		MipMap,
		MipMapNearestNearest,
		MipMapLinearNearest,
		MipMapNearestLinear,
		MipMapLinearLinear
	}
}
