// Stand-in for Unity's UnityEngine.UI.Text, written from this project's calls.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// No font is loaded, so a glyph is taken to be half the font size wide (a typical
		// average advance for a UI font).
		private const float AverageGlyphWidthPerFontSize = 0.5f;

		private string textValue = string.Empty;

		// Like Unity, a null text is kept as the empty string.
		public virtual string text
		{
			get { return textValue; }
			set { textValue = value ?? string.Empty; }
		}

		public int fontSize { get; set; } = 14;

		// The width the text needs on one line.
		public virtual float preferredWidth
		{
			get { return textValue.Length * fontSize * AverageGlyphWidthPerFontSize; }
		}
	}
}
