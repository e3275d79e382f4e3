/*
 * Groups a vertex count with vertex, UV and color arrays for mesh callbacks. Copying the struct
 * copies the array references, so callbacks modify the same arrays.
 */
namespace Spine.Unity {
	public struct MeshGeneratorBuffers {
		public int vertexCount;
		public UnityEngine.Vector3[] vertexBuffer;
		public UnityEngine.Vector2[] uvBuffer;
		public UnityEngine.Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}

	public delegate void UpdateBonesDelegate (ISkeletonAnimation animated);
	public delegate void MeshGeneratorDelegate (MeshGeneratorBuffers buffers);
}
