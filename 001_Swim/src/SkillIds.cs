/// <summary>
/// Items a player deploys. The values are continuous from 0: each one is the index of its entry in
/// the skill list (Resources/Config/Lists/SkillSpecs.json).
/// </summary>
public enum SkillIds
{
    PLAYER_SKILL_NONE,
    PLAYER_SKILL_GRENADE,
    PLAYER_SKILL_FREEZING_GRENADE,
    PLAYER_SKILL_FRAG_MINEFIELD,
    PLAYER_SKILL_AIR_STRIKE,
    PLAYER_SKILL_HOMING_MISSILES,
    PLAYER_SKILL_HOMING_NEEDLE,
    PLAYER_SKILL_TURRET_BASIC,
    PLAYER_SKILL_ENERGY_TURRET,
    PLAYER_SKILL_ASSISTANT_DRONE,
    PLAYER_SKILL_HEALTH_PACK,
    PLAYER_SKILL_STIMPACK,
    PLAYER_SKILL_SPACE_SWORD,
    PLAYER_SKILL_ROBO_BUDDY
}
