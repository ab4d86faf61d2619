// Stand-in for Unity's Canvas, CanvasGroup and RenderMode, written from this project's calls.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	// Keeps its settings; nothing is drawn.
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public bool overrideSorting { get; set; }

		// UI units to screen pixels; 1 when no scaler changes it.
		public float scaleFactor { get; set; } = 1f;

		// Layout is not computed, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases()
		{
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		private float alphaValue = 1f;

		// Kept between 0 and 1, as in Unity.
		public float alpha
		{
			get { return alphaValue; }
			set { alphaValue = Mathf.Clamp01(value); }
		}
	}
}
