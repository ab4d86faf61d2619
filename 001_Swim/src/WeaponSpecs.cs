using System;

[Serializable]
public class WeaponSpecs : PooledSpecs
{
    public string name;
    public WeaponIds id;
    // The card skill that stands for the weapon.
    public Skill WeaponSkill;
    public Skill[] WeaponUpgradeSkills;
}
