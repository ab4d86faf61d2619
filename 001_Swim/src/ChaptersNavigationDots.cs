using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The galaxy map's row of chapter dots: the shown chapter's dot is active (the last dot stands for
/// every chapter past the row).
/// </summary>
public class ChaptersNavigationDots : MonoBehaviour
{
	public List<NavigationDot> Dots;

	public void SetChapter(int chapterNumber)
	{
		int activeIndex = Mathf.Min(chapterNumber, Dots.Count) - 1;
		for (int i = 0; i < Dots.Count; i++)
		{
			Dots[i].SetActive(i == activeIndex);
		}
	}
}
