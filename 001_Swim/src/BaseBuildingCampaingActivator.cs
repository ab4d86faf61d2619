/*
 * Stores BaseMission as the session data for level 0 at start.
 */
using UnityEngine;

public class BaseBuildingCampaingActivator : MonoBehaviour {

    public Mission BaseMission;

    void Start () {
        GameData.Instance.setSessionDataForLevel(0, BaseMission);
	}
}
