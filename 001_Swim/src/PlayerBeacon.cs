using UnityEngine;

/// <summary>The beacon over the player's spawn spot.</summary>
public class PlayerBeacon : MonoBehaviour
{
}
