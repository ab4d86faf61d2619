using UnityEngine;

/// <summary>
/// The beacon over a ghost's spawn spot: it comes down onto the spot and brings the ghost it was
/// given into the level there. A beacon given no ghost only marks its spot.
/// </summary>
public class GhostBeacon : MonoBehaviour
{
    // Units per second the beacon comes down.
    public float dropSpeed = 20f;

    private SessionPlayerGhostData _ghostData;

    public void setGhostInfo(SessionPlayerGhostData ghostData)
    {
        _ghostData = ghostData;
    }

    void Update()
    {
        if (_ghostData == null)
        {
            return;
        }
        Vector3 spot = new Vector3(transform.position.x, 0f, transform.position.z);
        transform.position = Vector3.MoveTowards(transform.position, spot, dropSpeed * Time.deltaTime);
        if (transform.position == spot)
        {
            gameObject.SetActive(false);
            GhostController.Instance.spawnGhost(_ghostData, spot);
        }
    }
}
