using UnityEngine;

namespace Spine.Unity {
	/// <summary>
	/// Struct for storing the arrays required to generate a mesh.
	/// </summary>
	public struct MeshGeneratorBuffers {
		/// <summary>
		/// Holds the number of vertices in use; the arrays can be longer than this count.
		/// </summary>
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;

		/// <summary>
		/// The generator that filled these buffers.
		/// </summary>
		public MeshGenerator meshGenerator;
	}

	/// <summary>
	/// Callback that lets callers change the generated vertex data before it is used.
	/// </summary>
	public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
}
