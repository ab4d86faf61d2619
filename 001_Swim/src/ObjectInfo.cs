using UnityEngine;

/// <summary>A level object registered with LevelInfo, with its components looked up once.</summary>
public class ObjectInfo
{
    public GameObject obj;
    public HealthHandler healthHandler;
    public AIHandler aiHandler;
    public AttackHandler attackHandler;
    public StatusEffectHandler statusEffectHandler;
    public float colliderRadius;
}
