/*
 * Tints a leaderboard header and shows its inactive overlay only while the header is not active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardHeaderHandler : MonoBehaviour
{
    public Image background;
    public GameObject inActiveEffect;

    public void SetActive(bool isActive, Color color)
    {
        background.color = color;
        inActiveEffect.SetActive(!isActive);
    }
}
