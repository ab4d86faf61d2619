/*
 * Holds the UI references of one row filled in by LiveEventTopPlayers.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventTopPlayerObject : MonoBehaviour {

    public Text nick;
    public Text score;
    public GameObject deathImage;
    public Text positionText;
    public Image circle;
}
