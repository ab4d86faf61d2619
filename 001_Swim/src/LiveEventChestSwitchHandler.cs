/*
 * Shows and hides live event chest objects by index or by id. Chests in the second half of the
 * array also pose their opened model at a set animation time. All chests are hidden on start and
 * on disable.
 */
using UnityEngine;

public class LiveEventChestSwitchHandler : MonoBehaviour
{
	public GameObject[] Chests;

	public GameObject[] ChestsOpened;

	public float[] ChestsOpenedTimePoints;

	public string[] Ids;

	public Texture[] RenderTextures;

	public void SetChest(int Index, bool State)
	{
		Chests[Index].SetActive(State);
		if (Index >= Chests.Length / 2)
		{
			// With six chests, index 4 maps to ChestsOpened[1].
			int num = Index - Chests.Length / 2;
			Animation component = ChestsOpened[num].GetComponent<Animation>();
			component.clip.SampleAnimation(ChestsOpened[num], ChestsOpenedTimePoints[num]);
		}
	}

	public int SetChestByName(string Name, bool State)
	{
		// Takes the first id that contains the name, ignoring case, and returns its index, or -1
		// if none matches.
		for (int i = 0; i < Ids.Length; i++)
		{
			if (Ids[i].ToLower().Contains(Name.ToLower()))
			{
				SetChest(i, State);
				return i;
			}
		}
		return -1;
	}

	public void HideAllChests()
	{
		for (int i = 0; i < Chests.Length; i++)
		{
			Chests[i].SetActive(false);
		}
	}

	public void OnDisable()
	{
		HideAllChests();
	}

	public void Start()
	{
		HideAllChests();
	}
}
