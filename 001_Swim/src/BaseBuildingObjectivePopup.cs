using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base's short message popup (e.g. a building completed): a title and a line of text.
/// </summary>
public class BaseBuildingObjectivePopup : MonoBehaviour
{
	public Text TitleText;
	public Text ContentsText;

	public void SetPopupContents(string Title, string Contents)
	{
		if (TitleText != null)
		{
			TitleText.text = Title;
		}
		if (ContentsText != null)
		{
			ContentsText.text = Contents;
		}
	}
}
