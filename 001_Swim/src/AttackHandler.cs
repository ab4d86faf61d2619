using System;
using UnityEngine;

/// <summary>
/// An enemy's attack: its target and damage modifier. How it attacks is a subclass's (MeleeHandler ...).
/// </summary>
public class AttackHandler : MonoBehaviour
{
    public float dmgModifier = 1f;

    protected GameObject _target;

    public GameObject getTarget()
    {
        return _target;
    }

    public void setTarget(GameObject target)
    {
        _target = target;
    }

    public bool isAttacking()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public bool isZeroPriority()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float getDamage()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public float getRange()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public void enemyHit()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public string GetWeaponSkillID()
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    // Set while a skill (the charge) keeps the unit from attacking.
    public bool preventAttacks;
}
