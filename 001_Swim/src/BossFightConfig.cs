using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a boss does: the action containers its BossBehaviour runs.
/// </summary>
public class BossFightConfig : ScriptableObject
{
    public List<BossActionContainer> ActionContainers = new List<BossActionContainer>();
    // The enemy fought; the planet details preview shows its model.
    public EnemyIds EnemyType;
}
