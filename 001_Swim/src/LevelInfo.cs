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

    public GameObject findClosestPriorityAdjusted(Vector3 position, HealthType type)
    {
        throw new NotImplementedException("combat: comes with its own issue");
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

    /// <summary>An enemy alive in the level has a target.</summary>
    public bool isInCombat()
    {
        foreach (ObjectInfo info in getObjects())
        {
            if (info.aiHandler != null && !info.aiHandler.isPlayerOwned && info.attackHandler != null && info.attackHandler.getTarget() != null
                && (info.healthHandler == null || !info.healthHandler.isDead()))
            {
                return true;
            }
        }
        return false;
    }
}
