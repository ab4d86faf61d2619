// Stand-in for Unity's Mesh and MeshFilter, written from this project's calls.
namespace UnityEngine
{
	// Geometry that is kept, not drawn.
	public sealed class Mesh : Object
	{
		private Vector3[] verticesValue = new Vector3[0];
		private int[] trianglesValue = new int[0];

		// Arrays are copied in and out, as in Unity.
		public Vector3[] vertices
		{
			get { return (Vector3[])verticesValue.Clone(); }
			set { verticesValue = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public int[] triangles
		{
			get { return (int[])trianglesValue.Clone(); }
			set { trianglesValue = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public Bounds bounds { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		private Mesh meshValue;

		// Like Unity, a filter with no mesh gets a new empty one when asked for it.
		public Mesh mesh
		{
			get
			{
				if (meshValue == null)
				{
					meshValue = new Mesh();
				}
				return meshValue;
			}
			set { meshValue = value; }
		}
	}
}
