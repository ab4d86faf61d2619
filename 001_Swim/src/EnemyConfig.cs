using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy specs (ListConfig&lt;EnemySpecs, EnemyIds&gt;) and which enemies belong to which planet.
/// </summary>
public static class EnemyConfig
{
    private static Dictionary<PlanetIds, List<EnemyIds>> _enemiesByPlanet = new Dictionary<PlanetIds, List<EnemyIds>>();

    /// <summary>
    /// Sorts the enemy list by planet.
    /// </summary>
    public static void initialize()
    {
        _enemiesByPlanet.Clear();
        foreach (EnemyIds id in System.Enum.GetValues(typeof(EnemyIds)))
        {
            EnemySpecs specs = getSpecs(id);
            if (specs == null)
            {
                continue;
            }
            List<EnemyIds> ids;
            if (!_enemiesByPlanet.TryGetValue(specs.planet, out ids))
            {
                ids = new List<EnemyIds>();
                _enemiesByPlanet[specs.planet] = ids;
            }
            ids.Add(id);
        }
    }

    /// <summary>
    /// The enemies of a planet, whose pools a level on it needs. Every enemy of the planet is given,
    /// whatever the level.
    /// </summary>
    public static EnemyIds[] getEnemyIdsOnPlanet(PlanetIds planet, int level)
    {
        List<EnemyIds> ids;
        if (!_enemiesByPlanet.TryGetValue(planet, out ids))
        {
            return new EnemyIds[0];
        }
        return ids.ToArray();
    }

    public static EnemySpecs getSpecs(EnemyIds enemyId)
    {
        return ListConfig<EnemySpecs, EnemyIds>.getSpecs(enemyId);
    }

    public static bool PoolExists(EnemySpecs specs)
    {
        return ListConfig<EnemySpecs, EnemyIds>.PoolExists(specs);
    }

    public static void AddNewElementsToPool(EnemySpecs specs)
    {
        ListConfig<EnemySpecs, EnemyIds>.AddNewElementsToPool(specs);
    }

    /// <summary>
    /// A free copy from the enemy's pool, put back to its first state by its IResetable components (a copy
    /// handed out again would otherwise keep what its last life left), for its spawner to set up.
    /// </summary>
    public static GameObject getFromPool(EnemyIds enemyId)
    {
        GameObject enemy = ListConfig<EnemySpecs, EnemyIds>.getFromPool(enemyId);
        if (enemy != null)
        {
            foreach (IResetable resetable in enemy.GetComponentsInChildren<IResetable>())
            {
                resetable.reset();
            }
        }
        return enemy;
    }
}
