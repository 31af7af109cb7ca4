/*
 * Load takes an atlas page and a path; Unload takes the texture as a plain object.
 */
namespace Spine {
	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}
}
