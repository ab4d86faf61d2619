using UnityEngine;

/// <summary>Marks an enemy as an elite.</summary>
public class EliteEnemyHandler : MonoBehaviour
{
}
