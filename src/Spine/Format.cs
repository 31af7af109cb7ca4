/*
 * Texture pixel formats, seven members implicitly numbered 0 to 6.
 */
namespace Spine {
	public enum Format {
		Alpha,
		Intensity,
		LuminanceAlpha,
		RGB565,
		RGBA4444,
		RGB888,
		RGBA8888
	}
}
