/*
 * Adds one portrait per player: each call instantiates the portrait prefab under the container and
 * binds it to the given HealthHandler.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventTeamPanel : MonoBehaviour {

    public GameObject portraitPrefab;
    public Transform containerTransform;

    public void AddPlayer(HealthHandler playerHealthHandler)
    {
        GameObject portraitObject = (GameObject)GameObject.Instantiate(portraitPrefab, containerTransform);
        LiveEventPlayerPortrait playerPortrait = portraitObject.GetComponent<LiveEventPlayerPortrait>();
        playerPortrait.SetPlayer(playerHealthHandler);
    }
}
