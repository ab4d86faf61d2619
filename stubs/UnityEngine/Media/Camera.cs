// Stand-in for Unity's Camera, written from this project's calls.
using System;

namespace UnityEngine
{
	// Renders nothing, but keeps its settings and answers the screen maths from its transform:
	// a perspective or orthographic projection looking along the transform's forward axis.
	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; }

		// Half the height of the view, in world units (orthographic).
		public float orthographicSize { get; set; } = 5f;

		// Vertical field of view, in degrees (perspective).
		public float fieldOfView { get; set; } = 60f;

		public RenderTexture targetTexture { get; set; }

		// The size of what it renders to: its target texture, else the screen.
		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public float aspect
		{
			get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
		}

		// Nothing is drawn.
		public void Render()
		{
		}

		// Pixels to 0..1 across the camera's view; z is kept.
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float width = pixelWidth;
			float height = pixelHeight;
			return new Vector3(width > 0f ? position.x / width : 0f, height > 0f ? position.y / height : 0f, position.z);
		}

		// World point to pixels (origin bottom left); z is the distance in front of the camera
		// along its forward axis.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = position - t.position;
			float x = Dot(offset, t.right);
			float y = Dot(offset, t.up);
			float z = Dot(offset, t.forward);

			float halfHeight;
			if (orthographic)
			{
				halfHeight = orthographicSize;
			}
			else
			{
				halfHeight = z * (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
			}
			float halfWidth = halfHeight * aspect;
			float viewportX = halfWidth != 0f ? 0.5f + 0.5f * x / halfWidth : 0.5f;
			float viewportY = halfHeight != 0f ? 0.5f + 0.5f * y / halfHeight : 0.5f;
			return new Vector3(viewportX * pixelWidth, viewportY * pixelHeight, z);
		}

		// World point to 0..1 across the camera's view; z as WorldToScreenPoint.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 screen = WorldToScreenPoint(position);
			return ScreenToViewportPoint(screen);
		}

		private static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}
	}
}
