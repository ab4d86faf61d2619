using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of specs indexed by continuous ids: the spec of an id is the list's entry at the id's
/// value. The list is the asset at Resources "Config/Lists/&lt;specs type name&gt;" (e.g.
/// Config/Lists/SoundSpecs.json: {"list":[...]}); a null entry is an id that has no spec.
/// For specs that derive from PooledSpecs it also keeps pools of ready copies of their prefabs.
/// </summary>
public class ListConfig<TSpecs, TIds> : ScriptableObject
    where TSpecs : class
    where TIds : struct
{
    private const string ListsPath = "Config/Lists/";

    private static bool _missingReported;

    public List<TSpecs> list = new List<TSpecs>();

    // Pools of this list's specs; the pooled copies belong to the scene they were made in.
    [NonSerialized]
    private Dictionary<TSpecs, List<GameObject>> _pools = new Dictionary<TSpecs, List<GameObject>>();

    // The list asset; loading it again after the engine is reset gives a fresh one, pools and all.
    private static ListConfig<TSpecs, TIds> load()
    {
        ListConfig<TSpecs, TIds> config = Resources.Load<ListConfig<TSpecs, TIds>>(ListsPath + typeof(TSpecs).Name);
        if (config == null && !_missingReported)
        {
            _missingReported = true;
            Debug.LogWarning("ListConfig: no " + typeof(TSpecs).Name + " list at Resources/" + ListsPath + typeof(TSpecs).Name + ".json");
        }
        return config;
    }

    public static TSpecs getSpecs(TIds id)
    {
        ListConfig<TSpecs, TIds> config = load();
        int index = Convert.ToInt32(id);
        if (config == null || config.list == null || index < 0 || index >= config.list.Count)
        {
            return null;
        }
        return config.list[index];
    }

    /// <summary>
    /// The id named by a string id (an id's name); the first id (the "none" one) for an unknown name.
    /// </summary>
    public static TIds getIdByStringId(string stringId)
    {
        if (!string.IsNullOrEmpty(stringId) && Enum.IsDefined(typeof(TIds), stringId))
        {
            return (TIds)Enum.Parse(typeof(TIds), stringId);
        }
        return default(TIds);
    }

    /// <summary>
    /// Makes the pools of the given ids (all the list's specs when null) that do not exist yet, each
    /// with the spec's initialPoolSize copies.
    /// </summary>
    public static void createPools(TIds[] ids)
    {
        ListConfig<TSpecs, TIds> config = load();
        if (config == null || config.list == null)
        {
            return;
        }

        List<TSpecs> specsToPool = new List<TSpecs>();
        if (ids == null)
        {
            specsToPool.AddRange(config.list);
        }
        else
        {
            foreach (TIds id in ids)
            {
                specsToPool.Add(getSpecs(id));
            }
        }

        foreach (TSpecs specs in specsToPool)
        {
            PooledSpecs pooled = specs as PooledSpecs;
            if (pooled == null || pooled.prefab == null || PoolExists(specs))
            {
                continue;
            }
            pooled.poolSize = pooled.initialPoolSize;
            AddNewElementsToPool(specs);
        }
    }

    /// <summary>
    /// Whether the spec has a pool with copies left in it.
    /// </summary>
    public static bool PoolExists(TSpecs specs)
    {
        List<GameObject> pool = livePool(specs);
        return pool != null && pool.Count > 0;
    }

    /// <summary>
    /// Adds the spec's poolSize new copies of its prefab to its pool, inactive.
    /// </summary>
    public static void AddNewElementsToPool(TSpecs specs)
    {
        ListConfig<TSpecs, TIds> config = load();
        PooledSpecs pooled = specs as PooledSpecs;
        if (config == null || pooled == null)
        {
            return;
        }
        if (pooled.prefab == null)
        {
            Debug.LogWarning("ListConfig: a " + typeof(TSpecs).Name + " has no prefab to pool");
            return;
        }

        List<GameObject> pool;
        if (!config._pools.TryGetValue(specs, out pool))
        {
            pool = new List<GameObject>();
            config._pools[specs] = pool;
        }
        for (int i = 0; i < pooled.poolSize; i++)
        {
            GameObject element = UnityEngine.Object.Instantiate(pooled.prefab);
            element.SetActive(false);
            pool.Add(element);
        }
    }

    /// <summary>
    /// Activates and hands out a copy from the id's pool that is not in use (inactive). Null when the
    /// id has no pool or every copy is in use; a copy returns to the pool by being deactivated.
    /// </summary>
    public static GameObject getFromPool(TIds id)
    {
        List<GameObject> pool = livePool(getSpecs(id));
        if (pool == null)
        {
            return null;
        }
        foreach (GameObject element in pool)
        {
            if (!element.activeSelf)
            {
                element.SetActive(true);
                return element;
            }
        }
        Debug.LogWarning("ListConfig: every pooled " + id + " is in use");
        return null;
    }

    // The spec's pool without the copies that were destroyed (with their scene, or by hand).
    private static List<GameObject> livePool(TSpecs specs)
    {
        ListConfig<TSpecs, TIds> config = load();
        List<GameObject> pool;
        if (config == null || specs == null || !config._pools.TryGetValue(specs, out pool))
        {
            return null;
        }
        pool.RemoveAll(element => element == null);
        return pool;
    }
}
