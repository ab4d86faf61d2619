using UnityEngine;

/// <summary>Marks an object spawned by a player (a drone, a pickup collider...) with its owner.</summary>
public class PlayerSpawned : MonoBehaviour
{
    public GameObject owner;

    public GameObject getOwner()
    {
        return owner;
    }
}
