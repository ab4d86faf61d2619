// Stand-in for Unity's UnityEngine.UI.Image and RawImage, written from this project's calls.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private float fillAmountValue = 1f;

		public Sprite sprite { get; set; }

		// Kept between 0 and 1, as in Unity.
		public float fillAmount
		{
			get { return fillAmountValue; }
			set { fillAmountValue = Mathf.Clamp01(value); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}
}
