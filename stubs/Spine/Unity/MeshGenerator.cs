// Stand-in for spine-unity (not the library itself): the mesh builder; nothing is drawn, so it builds nothing.
namespace Spine.Unity {
	public class MeshGenerator {
	}
}
