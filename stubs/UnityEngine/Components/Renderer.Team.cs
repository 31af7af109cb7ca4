// Stand-in for the Unity engine (not the engine itself): a renderer's world-space bounds.
namespace UnityEngine
{
    public partial class Renderer
    {
        /// <summary>
        /// The world box the renderer covers. No mesh is built (nothing is drawn), so it is the
        /// empty box at the renderer's world position.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
