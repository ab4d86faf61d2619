// Stand-in for Unity's Texture, Texture2D, RenderTexture and RenderTextureFormat, written from this project's calls.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		ARGBHalf = 2,
		ARGB1555 = 6
	}

	// An image asset: only its size is kept.
	public class Texture : Object
	{
		public int width { get; protected set; }

		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		private static Texture2D white;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// A small all-white texture, the same object each time.
		public static Texture2D whiteTexture
		{
			get
			{
				if (white == null)
				{
					white = new Texture2D(4, 4);
					white.name = "UnityWhite";
				}
				return white;
			}
		}
	}

	// A texture a camera renders into; nothing is rendered, the settings are kept.
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
			antiAliasing = 1;
		}

		public int depth { get; private set; }

		public RenderTextureFormat format { get; private set; }

		public int antiAliasing { get; set; }

		public bool Create()
		{
			// Nothing is allocated; creating always succeeds.
			return true;
		}
	}
}
