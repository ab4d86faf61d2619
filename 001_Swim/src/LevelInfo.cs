using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's register of objects with health (players, enemies, turrets...), so others can
/// find what is near without searching the scene.
/// </summary>
public class LevelInfo : MonoBehaviour
{
    private static LevelInfo instance;
    public static LevelInfo Instance { get { return instance; } }

    private List<ObjectInfo> _objects = new List<ObjectInfo>();

    void Awake()
    {
        instance = this;
    }

    public void register(GameObject go)
    {
        if (_objects.Exists(x => x.obj == go))
        {
            return;
        }
        ObjectInfo info = new ObjectInfo();
        info.obj = go;
        info.healthHandler = go.GetComponent<HealthHandler>();
        info.aiHandler = go.GetComponent<AIHandler>();
        info.attackHandler = go.GetComponent<AttackHandler>();
        info.statusEffectHandler = go.GetComponent<StatusEffectHandler>();
        Collider collider = go.GetComponent<Collider>();
        info.colliderRadius = collider != null ? collider.bounds.extents.x : 0f;
        _objects.Add(info);
    }

    public void remove(GameObject go)
    {
        _objects.RemoveAll(x => x.obj == go);
    }

    public void cleanup()
    {
        _objects.Clear();
    }

    /// <summary>Every registered object still alive.</summary>
    public List<ObjectInfo> getObjects()
    {
        _objects.RemoveAll(x => x.obj == null);
        return _objects;
    }

    /// <summary>The registered objects within radius of center.</summary>
    public List<ObjectInfo> getObjectsInArea(Vector3 center, float radius)
    {
        List<ObjectInfo> result = new List<ObjectInfo>();
        float radiusSqr = radius * radius;
        foreach (ObjectInfo info in getObjects())
        {
            if ((info.obj.transform.position - center).sqrMagnitude <= radiusSqr)
            {
                result.Add(info);
            }
        }
        return result;
    }

    /// <summary>The nearest living object of the type, preferring higher attack priority.</summary>
    public GameObject findClosestPriorityAdjusted(Vector3 position, HealthType type)
    {
        return findClosestPriorityAdjusted(position, true, type, float.MaxValue);
    }

    /// <summary>
    /// The nearest active, living object of the type within maxDistance. With usePriority, a
    /// higher AttackTarget.defaultPriority (none = 0) wins over distance and distance only decides
    /// between equal priorities; without it, the nearest wins. Null when there is none.
    /// </summary>
    public GameObject findClosestPriorityAdjusted(Vector3 position, bool usePriority, HealthType type, float maxDistance)
    {
        GameObject closest = null;
        int closestPriority = int.MinValue;
        float closestDistanceSqr = float.MaxValue;
        float maxDistanceSqr = maxDistance >= float.MaxValue ? float.MaxValue : maxDistance * maxDistance;
        foreach (ObjectInfo info in getObjects())
        {
            if (!isAlive(info) || info.healthHandler.type != type)
            {
                continue;
            }
            float distanceSqr = (info.obj.transform.position - position).sqrMagnitude;
            if (distanceSqr > maxDistanceSqr)
            {
                continue;
            }
            int priority = 0;
            if (usePriority)
            {
                AttackTarget attackTarget = info.obj.GetComponent<AttackTarget>();
                priority = attackTarget == null ? 0 : attackTarget.defaultPriority;
            }
            if (priority > closestPriority || (priority == closestPriority && distanceSqr < closestDistanceSqr))
            {
                closest = info.obj;
                closestPriority = priority;
                closestDistanceSqr = distanceSqr;
            }
        }
        return closest;
    }

    /// <summary>True while a living hostile has a target to fight.</summary>
    public bool isInCombat()
    {
        foreach (ObjectInfo info in getObjects())
        {
            if (isAlive(info) && info.healthHandler.type == HealthType.TYPE_HOSTILE && info.attackHandler != null && info.attackHandler.getTarget() != null)
            {
                return true;
            }
        }
        return false;
    }

    private static bool isAlive(ObjectInfo info)
    {
        return info.obj.activeInHierarchy && info.healthHandler != null && info.healthHandler.enabled && !info.healthHandler.isDead();
    }

    /// <summary>
    /// The registered objects with a HealthHandler in the cone along cone's forward, on the ground
    /// plane: within length of its tip and at most angle degrees off its axis.
    /// </summary>
    public List<ObjectInfo> GetObjectsInConeWithHealthHandler(Transform cone, float angle, float length)
    {
        List<ObjectInfo> result = new List<ObjectInfo>();
        Vector3 axis = cone.forward;
        axis.y = 0;
        foreach (ObjectInfo info in getObjects())
        {
            Vector3 offset = info.obj.transform.position - cone.position;
            offset.y = 0;
            if (info.healthHandler != null && offset.magnitude <= length && Vector3.Angle(axis, offset) <= angle)
            {
                result.Add(info);
            }
        }
        return result;
    }
}
