/*
 * Grants a chest of tokens by opening the shop's chest-opening panel with the shared chestToken
 * asset, scaled by the multiplier. Example: an amount of 5 with a multiplier of 2 gives 10 tokens,
 * and a coin cost of 100 becomes 200. The original cost is restored, and Collected fires, only
 * when the panel's continue action runs. If the shop or its panel is absent, Collect does nothing
 * and OnCollected is not invoked.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "DailyReward", menuName = "Config/DailyRewardType/DailyCards")]
public class DailyRewardTypeCards : DailyRewardType
{
    public Sprite icon;
    public TokenCurrencyChest chestToken = null;
    public Color color;
    /// <summary>
    /// Keeps the unscaled coin cost between Collect and the continue action that restores it.
    /// </summary>
    private int origCoinsCost;

    public override Sprite GetIcon(string inReward)
    {
        return icon;
    }

    public override Color GetColor()
    {
        return color;
    }

    public override void Collect(string inReward, int inAmount, int inMultiplier, DailyRewardContent rewardPanel)
    {
        if (ShopManager.Instance != null && ShopManager.Instance.ChestOpeningPanel != null)
        {
            chestToken.RewardsScalling[0].TotalTokenAmount = inAmount * inMultiplier;
            origCoinsCost = chestToken.CoinsCost;
            chestToken.CoinsCost = chestToken.CoinsCost * inMultiplier;
            chestToken.isNotShowingChest = true;
            ShopManager.Instance.ChestOpeningPanel.ChestsConfigs = new System.Collections.Generic.List<TokenCurrencyChest>() {chestToken};
			
            if (ShopManager.Instance.ChestOpeningPanel.gameObject != null)
            {
                ShopManager.Instance.ChestOpeningPanel.SendPurchaseAnalytics = false;
                ShopManager.Instance.ChestOpeningPanel.gameObject.SetActive(true);
                ShopManager.Instance.ChestOpeningPanel.ContinueButtonAction = () =>
                {
                    chestToken.CoinsCost = origCoinsCost;
                    Collected();
                };
            }
        }
    }

    public override bool CheckIsValidReward(string inReward)
    {
        return true;
    }

    public override string GetName(string inReward)
    {
        return Localizer.text(inReward);
    }
}
