/*
 * Shows the running horde time in a text field every frame; the object deactivates itself outside
 * horde sessions.
 */
using UnityEngine;
using UnityEngine.UI;

public class HordeTimer : MonoBehaviour {

    public Text timerText;
    HealthHandler _playerHealthHandler;

    void Awake()
    {
        _playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
        gameObject.SetActive(GameData.Instance.isHordeSession());
    }

    void Update()
    {
        timerText.text = HordeModeController.Instance.getHordeTimeString();
    }

}
