// Stand-in for Unity's LineRenderer, written from this project's calls.
using System;

namespace UnityEngine
{
	// Keeps its points and width; nothing is drawn.
	public sealed class LineRenderer : Renderer
	{
		private Vector3[] positions = new Vector3[0];

		public float widthMultiplier { get; set; } = 1f;

		// Changing the count keeps the first points and adds points at the origin.
		public int positionCount
		{
			get { return positions.Length; }
			set
			{
				Vector3[] resized = new Vector3[Math.Max(0, value)];
				Array.Copy(positions, resized, Math.Min(positions.Length, resized.Length));
				positions = resized;
			}
		}

		// Sets the first positionCount points from the array, as in Unity.
		public void SetPositions(Vector3[] positions)
		{
			Vector3[] copy = (Vector3[])this.positions.Clone();
			Array.Copy(positions, copy, Math.Min(positions.Length, copy.Length));
			this.positions = copy;
		}
	}
}
