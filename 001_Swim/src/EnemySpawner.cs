using UnityEngine;

/// <summary>Spawns the level's enemies while active.</summary>
public class EnemySpawner : MonoBehaviour
{
    private bool _active;

    public void setActive(bool active)
    {
        _active = active;
    }
}
