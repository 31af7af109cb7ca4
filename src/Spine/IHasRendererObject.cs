/*
 * Exposes a renderer object typed only as object, so callers must cast it.
 */
namespace Spine {
	public interface IHasRendererObject {
		object RendererObject { get; }
	}
}
