// Stand-in for the Spine runtime (not the runtime itself): one texture page of an atlas (no texture is loaded: nothing is drawn).
namespace Spine {
	public class AtlasPage {
		public string name;
		public object rendererObject;
		public int width, height;
	}
}
