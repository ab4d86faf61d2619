using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panel that opens reward chests. Callers fill in what to open and what follows, then
/// activate it: opening grants each chest's cards and currencies and saves; the continue button
/// closes the panel, runs the caller's action and loads the scene the caller left.
/// </summary>
public class ChestOpeningPanelHandler : MonoBehaviour
{
    /// <summary>The chests to open.</summary>
    public List<TokenCurrencyChest> ChestsConfigs;

    /// <summary>Whether opening sends the purchase analytics event.</summary>
    public bool SendPurchaseAnalytics;

    /// <summary>Run when the continue button is pressed.</summary>
    public Action ContinueButtonAction;

    /// <summary>Leaves out the button that doubles the chest, for the next opening only.</summary>
    public bool SkipDoubleChestButtonOnce;

    /// <summary>The scene to load when the panel closes.</summary>
    public string SceneToLoad;

    /// <summary>The cards the last opening gave, by skill.</summary>
    public Dictionary<Skill, int> CardsGiven = new Dictionary<Skill, int>();

    private void OnEnable()
    {
        CardsGiven.Clear();
        foreach (TokenCurrencyChest chest in ChestsConfigs)
        {
            OpenChest(chest);
        }
        GameData.Instance.savePlayerData();
        SkipDoubleChestButtonOnce = false;
    }

    /// <summary>
    /// Each card of the chest goes to a skill drawn at random among the skills of the card's rarity.
    /// </summary>
    private void OpenChest(TokenCurrencyChest chest)
    {
        List<Skill> skills = GameData.Instance.getSkills().Skills;
        if (chest.RewardsScalling != null)
        {
            foreach (TokenCurrencyChest.RewardScaling cards in chest.RewardsScalling)
            {
                List<Skill> ofRarity = skills.FindAll(s => s.UpgradePrices == cards.Rarity);
                for (int i = 0; i < cards.TotalTokenAmount && ofRarity.Count > 0; i++)
                {
                    Skill skill = ofRarity[UnityEngine.Random.Range(0, ofRarity.Count)];
                    GameData.Instance.addTokens(skill.Id, 1);
                    int given;
                    CardsGiven.TryGetValue(skill, out given);
                    CardsGiven[skill] = given + 1;
                }
            }
        }
        if (chest.CoinsAmount > 0)
        {
            GameData.Instance.addCoins(chest.CoinsAmount, "Chest", true);
        }
        if (chest.GemsAmount > 0)
        {
            GameData.Instance.addGems(chest.GemsAmount, "Chest", true);
        }
    }

    /// <summary>The continue button.</summary>
    public void ContinueClicked()
    {
        gameObject.SetActive(false);
        Action action = ContinueButtonAction;
        ContinueButtonAction = null;
        if (action != null)
        {
            action();
        }
        if (!string.IsNullOrEmpty(SceneToLoad))
        {
            string scene = SceneToLoad;
            SceneToLoad = null;
            TransitionManager.Instance.transitionTo(scene);
        }
    }
}
