using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-mission counter of crystals collected. Crystals picked up during play are kept here and
/// credited, with their level slots marked as collected, only when the mission succeeds.
/// </summary>
public class CrystalsGameplayHandler : MonoBehaviour
{
    public Text crystalsText;

    private Dictionary<int, int> _collected = new Dictionary<int, int>();
    private int _total;

    /// <summary>Counts a pile picked up at position: its amount and its slot of the level.</summary>
    public void tweenCrystals(Vector3 position, int crystalsAmount, int crystalsId)
    {
        _collected[crystalsId] = crystalsAmount;
        _total += crystalsAmount;
        crystalsText.text = _total.ToString();
    }

    public void AddCrystalsIfCollected()
    {
        int level = GameData.Instance.getSessionLevel();
        foreach (KeyValuePair<int, int> crystals in _collected)
        {
            GameData.Instance.setCrystalsCollected(level, crystals.Key);
            GameData.Instance.addCrystals(crystals.Value, "Mission");
        }
        _collected.Clear();
    }
}
