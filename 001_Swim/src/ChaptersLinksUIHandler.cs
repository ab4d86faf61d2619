using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The links drawn between the shown chapter's planets: link i joins planet i and i + 1, so a
/// chapter shows one link fewer than it has planets. Links are spread evenly across the chapter's
/// map, from the map elements' offset.
/// </summary>
public class ChaptersLinksUIHandler : MonoBehaviour
{
	public List<RectTransform> Links;

	private Vector2 mapElementsOffset;
	private Vector2 mapSize;
	private bool simplified;

	public void SetMapElementsOffset(Vector2 offset)
	{
		mapElementsOffset = offset;
	}

	public void SetMapSize(Vector2 size)
	{
		mapSize = size;
	}

	public void SetLinksPositions(int chapterNumber)
	{
		int planetsCount = GameData.Instance.getCampaign().GetChapterMissionsCount(chapterNumber);
		for (int i = 0; i < Links.Count; i++)
		{
			bool shown = !simplified && i < planetsCount - 1;
			Links[i].gameObject.SetActive(shown);
			if (shown)
			{
				Links[i].localPosition = mapElementsOffset + new Vector2(mapSize.x * (i + 1) / planetsCount, mapSize.y / 2f);
			}
		}
	}

	/// <summary>The simplified map shows no links.</summary>
	public void SetSimplifiedApperance()
	{
		simplified = true;
		foreach (RectTransform link in Links)
		{
			link.gameObject.SetActive(false);
		}
	}
}
