using UnityEngine;

/// <summary>
/// The beacon over the player's spawn spot: it comes down onto the spot and brings the player into
/// the level there.
/// </summary>
public class PlayerBeacon : MonoBehaviour
{
    // Units per second the beacon comes down.
    public float dropSpeed = 20f;

    void Update()
    {
        GameObject player = LevelController.Instance.player;
        transform.position = Vector3.MoveTowards(transform.position, player.transform.position, dropSpeed * Time.deltaTime);
        if (transform.position == player.transform.position)
        {
            gameObject.SetActive(false);
            player.SetActive(true);
        }
    }
}
