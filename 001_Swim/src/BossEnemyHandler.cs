using UnityEngine;

/// <summary>Marks an enemy as a boss.</summary>
public class BossEnemyHandler : MonoBehaviour
{
}
