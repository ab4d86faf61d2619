/*
 * Binds a portrait to one player's HealthHandler, showing a class icon, a name, a team background
 * and a health bar refreshed every frame. A death callback swaps in the death image. Update spots
 * a revival when health rises above zero after a death and registers the callback again. Players
 * with a GhostHandler get the first name color and no circle. Other players get the second color
 * and the circle, and move to the first sibling slot. SetPlayer must run before Update, which
 * reads the stored handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventPlayerPortrait : MonoBehaviour {

    public Color[] teamColor;
    HealthHandler playerHealthHandler;
    public Image playerImage;
    public Image hpBarImage;
    public Image bgImage;
    public Text playerName;
    public GameObject deathImage;

    public GameObject playerCircleImage;

    private bool isDeath;

    public Color[] nameColors;

    public void SetPlayer(HealthHandler inPlayerHealthHandler) {
        playerHealthHandler = inPlayerHealthHandler;
        playerHealthHandler.addOnDeathCallback(OnPlayerDeath);

        playerImage.sprite = GameData.Instance.GetPlayerClassCardIcon(inPlayerHealthHandler.GetComponent<PlayerLevelupHandler>().GetClassType());
        var controller = inPlayerHealthHandler.GetComponent<PlayerController>();
        controller.OnNameChange += UpdateName;

        UpdateName();

        var ghostHandler = inPlayerHealthHandler.GetComponent<GhostHandler>();
        if(ghostHandler) {
            playerName.color = nameColors[0];
            playerCircleImage.SetActive(false);
            // The team ID indexes teamColor directly, so it must lie within that array's bounds.
            bgImage.color = teamColor[ghostHandler.teamID];
        } else {
            playerName.color = nameColors[1];
            playerCircleImage.SetActive(true);
            this.transform.SetSiblingIndex(0);
            bgImage.color = teamColor[controller.teamID];
        }
    }

    private void OnPlayerDeath() {
        isDeath = true;
        deathImage.SetActive(true);
        playerImage.gameObject.SetActive(false);
    }

    private void Update() {
        hpBarImage.fillAmount = playerHealthHandler.getHealthPercentage();
        // A revival is detected only through the health fill rising above zero after a death.
        if (isDeath && hpBarImage.fillAmount > 0) {
            isDeath = false;
            deathImage.SetActive(false);
            playerImage.gameObject.SetActive(true);
            playerHealthHandler.addOnDeathCallback(OnPlayerDeath);
        }
    }

    private void UpdateName() {
        var nameString = playerHealthHandler.GetComponent<PlayerController>().playerNameText.text;
        // Objects without GhostAI show the player name from GameData rather than their label text.
        if (!playerHealthHandler.GetComponent<GhostAI>()) {
            nameString = GameData.Instance.getPlayerName();
        }

        // Names over nine characters are cut; a 12-character name keeps its first 9.
        if (nameString.Length > 9) {
            nameString = nameString.Substring(0, 9);
        }

        playerName.text = nameString;
    }
}
