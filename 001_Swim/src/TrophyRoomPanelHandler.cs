using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The trophy room: keeps the pool of trophy tiles its containers (TrophyTileContainer) borrow, and
/// claims a completed trophy's reward: the skill cards its tier gives (Resources/Config/Trophies),
/// shown by the cards giving panel.
/// </summary>
public class TrophyRoomPanelHandler : MonoBehaviour
{
    public TrophyTileHandler TrophyTilePrefab;
    public Transform TilesParent;
    public CardsGivingPanelHandler CardsGivingPanel;

    private Stack<TrophyTileHandler> pool = new Stack<TrophyTileHandler>();
    private List<TrophyTileHandler> borrowed = new List<TrophyTileHandler>();

    public TrophyTileHandler GetTrophyTileHandlerFromPool()
    {
        TrophyTileHandler tile;
        if (pool.Count > 0)
        {
            tile = pool.Pop();
        }
        else
        {
            tile = Instantiate(TrophyTilePrefab, TilesParent, false);
            tile.TrophyRoomPanelHandler = this;
        }
        tile.gameObject.SetActive(true);
        borrowed.Add(tile);
        return tile;
    }

    public void ReturnTrophyTileToPool(TrophyTileHandler trophyTile)
    {
        borrowed.Remove(trophyTile);
        pool.Push(trophyTile);
    }

    public bool IsTrophyClaimed(Trophy trophy)
    {
        Trophy saved = getSavedTrophy(trophy);
        return saved != null && saved.Claimed;
    }

    /// <summary>
    /// Claims the reward of a completed, unclaimed trophy: its tier's skill cards are credited and
    /// shown, the claim is saved, and the tiles show it.
    /// </summary>
    public void ClaimTrophy(Trophy trophy)
    {
        Trophy saved = getSavedTrophy(trophy);
        if (saved == null || !saved.IsProgressCompleted() || saved.Claimed)
        {
            return;
        }
        saved.Claimed = true;

        TrophiesConfig config = Resources.Load<TrophiesConfig>("Config/Trophies");
        foreach (CollectionsReward reward in config.CollectionsRewards)
        {
            if (reward.tier.NameId == trophy.Tier.NameId)
            {
                Skill skill = reward.skill != null ? reward.skill : GameData.Instance.skills.SkillsDictionary[reward.skillID];
                CardsGivingPanel.AddSkillCard(skill, reward.amount);
            }
        }
        GameData.Instance.savePlayerData();
        CardsGivingPanel.Show(trophy);

        foreach (TrophyTileHandler tile in borrowed)
        {
            tile.Refresh();
        }
    }

    private static Trophy getSavedTrophy(Trophy trophy)
    {
        Trophy saved;
        GameData.Instance.getTrophies().TrophiesDictionary.TryGetValue(trophy.Id, out saved);
        return saved;
    }
}
