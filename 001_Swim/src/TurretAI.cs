using UnityEngine;

/// <summary>Picks the targets of a turret.</summary>
public class TurretAI : MonoBehaviour
{
}
