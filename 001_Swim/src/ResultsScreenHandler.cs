using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results screen shown at the end of a mission: it shows success or failure, grants the coins
/// and gems picked up during play, and has the level record the mission's end (progress, stars,
/// achievements).
/// </summary>
public class ResultsScreenHandler : MonoBehaviour
{
    public GameObject successPanel;
    public GameObject failurePanel;
    public Text coinsText;
    public Text gemsText;

    public void showResults(bool missionCompleted)
    {
        gameObject.SetActive(true);
        successPanel.SetActive(missionCompleted);
        failurePanel.SetActive(!missionCompleted);

        // What was picked up is kept whatever the outcome.
        int coins = GameData.Instance.getSessionCollected(GameCurrency.COINS);
        int gems = GameData.Instance.getSessionCollected(GameCurrency.GEMS);
        GameData.Instance.addCoins(coins, "Mission", true);
        GameData.Instance.addGems(gems, "Mission", true);
        coinsText.text = coins.ToString();
        gemsText.text = gems.ToString();

        LevelController.Instance.endGameEvents();
        GameData.Instance.savePlayerData();
    }
}
