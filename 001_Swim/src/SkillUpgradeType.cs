using UnityEngine;

/// <summary>
/// A kind of skill upgrade (damage, radius, duration, ...). Each kind is one asset, so a skill's
/// upgrades are told apart by which asset they refer to.
/// </summary>
public class SkillUpgradeType : ScriptableObject
{
}
