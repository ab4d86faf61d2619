/*
 * Holds coop HUD references, and on Awake the canvas turns itself off unless the current live
 * event is coop.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoopMainCanvas : MonoBehaviour
{
    public GameObject coopTimer;
    public GameObject generatorHealthBarObject;
    public Image generatorHealthBarImage;
    public CoopRevivieScreen coopRevivieScreen;

    void Awake()
    {
        gameObject.SetActive(GameData.Instance.isLiveEventCoop());
    }
}
