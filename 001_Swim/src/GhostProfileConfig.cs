/*
 * Holds tuning tables for procedurally building a ghost opponent and turns them into a
 * SessionPlayerGhostData. generateGhostProfile seeds Unity's global random generator with the
 * profile seed and derives the ghost level from the player's level. It then picks class, name and
 * weapon, and fills the skill list with passive skills, up to three active skills and finally a
 * weapon skill. Class, weapon and skill picks share the same cumulative-weight scan. The generator
 * is reseeded from the tick count at the end, and ChangeName separately draws a name not in a
 * given list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "GhostProfileConfig", menuName = "Config/Multi/GhostProfileConfig")]
public class GhostProfileConfig : ScriptableObject
{
  [System.Serializable]
  public class GhostSkillConfig
  {
    public Skill skill;
    public bool mustHave;
    public float weight;
    public int minLevel;
    public int maxLevel;
  }

  [System.Serializable]
  public class GhostClassConfig
  {
    public EPlayerClassType playerClass;
    public float weight;
  }

  [System.Serializable]
  public class GhostWeaponConfig
  {
    public WeaponIds weaponId;
    public float weight;
    public int minLevel;
    public int maxLevel;
  }

  [Header("Character")]
  public int ghostLevelMin;
  public int ghostLevelMax;

  [Header("Classes")]
  public GhostClassConfig[] ghostClasses;

  [Header("Weapon")]
  public GhostWeaponConfig[] ghostWeapons;

  [Header("Passive Skills")]
  public GhostSkillConfig[] passiveSkills;

  [Header("Active Skills")]
  public GhostSkillConfig[] activeSkills;

  /// <summary>
  /// Names are drawn from this list only when it holds at least five entries; otherwise they come
  /// from GameData.
  /// </summary>
  [HideInInspector]
  public List<PlayerRecord> playersNames;

  /// <summary>
  /// Roulette pick: with weights 1 and 3 the total is 4. A target of 2.5 passes the first
  /// cumulative value 1 and stops at 4, choosing the second class. The fallback is returned when
  /// the array is empty.
  /// </summary>
  private EPlayerClassType pickupRandomClass()
  {
    float totalWeight = 0;
    for (int classIndex = 0; classIndex < ghostClasses.Length; ++classIndex)
    {
      totalWeight += ghostClasses[classIndex].weight;
    }

    float targetWeight = Random.Range(0, totalWeight);
    float currentWeight = 0;
    for (int classIndex = 0; classIndex < ghostClasses.Length; ++classIndex)
    {
      currentWeight += ghostClasses[classIndex].weight;
      if (targetWeight <= currentWeight)
      {
        return ghostClasses[classIndex].playerClass;
      }
    }

    return EPlayerClassType.PLAYER_CLASS_STANDARD;
  }

  private WeaponIds pickupRandomWeapon(int ghostLevel)
  {
    // Works on a copy so filtering leaves the serialized array intact; walking backwards keeps
    // RemoveAt from skipping entries.
    List<GhostWeaponConfig> filtererWeapon = new List<GhostWeaponConfig>(ghostWeapons);
    for (int weaponIndex = filtererWeapon.Count - 1; weaponIndex >= 0; --weaponIndex)
    {
      WeaponSpecs specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(filtererWeapon[weaponIndex].weaponId);
      if (specs.WeaponSkill.LevelRequirement > ghostLevel)
      {
        filtererWeapon.RemoveAt(weaponIndex);
      }
    }

    float totalWeight = 0;
    for (int weaponIndex = 0; weaponIndex < filtererWeapon.Count; ++weaponIndex)
    {
      totalWeight += filtererWeapon[weaponIndex].weight;
    }

    float targetWeight = Random.Range(0, totalWeight);
    float currentWeight = 0;
    for (int weaponIndex = 0; weaponIndex < filtererWeapon.Count; ++weaponIndex)
    {
      currentWeight += filtererWeapon[weaponIndex].weight;
      if (targetWeight <= currentWeight)
      {
        return filtererWeapon[weaponIndex].weaponId;
      }
    }

    // Returned when no configured weapon is allowed at this ghost level.
    return WeaponIds.WEAPON_PLAYER_DEFAULT;
  }

  private void generateSkills(SessionPlayerGhostData ghostData, GhostSkillConfig[] skillsConfig, int maxUniqueSkills)
  {
    List<GhostSkill> ghostSkill = ghostData.ghostSkills;

    // Filters a copy of the config. An entry is dropped when its interpolated zero-based level is
    // negative, when it has no weight and no minimum level, or when its maximum level is not
    // positive. It is also dropped when the class cannot equip it or its level requirement exceeds
    // the ghost level.
    List<GhostSkillConfig> filteredPassiveSkills = new List<GhostSkillConfig>(skillsConfig);
    for (int skillIndex = filteredPassiveSkills.Count - 1; skillIndex >= 0; --skillIndex)
    {
      int expectedSkillLevel = getSkillLevelByGhostLevel(filteredPassiveSkills[skillIndex].minLevel, filteredPassiveSkills[skillIndex].maxLevel, ghostData.level) - 1;
      if (expectedSkillLevel < 0 || 
        (
          (filteredPassiveSkills[skillIndex].weight <= 0 && filteredPassiveSkills[skillIndex].minLevel <= 0) || 
          filteredPassiveSkills[skillIndex].maxLevel <= 0 || 
          !filteredPassiveSkills[skillIndex].skill.IsClassEquipped(ghostData.playerClass)
          || filteredPassiveSkills[skillIndex].skill.LevelRequirement > ghostData.level
        )
      )
      {
        filteredPassiveSkills.RemoveAt(skillIndex);
      }
    }

    float totalWeight = 0;
    for (int skillIndex = 0; skillIndex < filteredPassiveSkills.Count; ++skillIndex)
    {
      totalWeight += filteredPassiveSkills[skillIndex].weight;
    }

    List<GhostSkillConfig> pickedupSkills = new List<GhostSkillConfig>();
    // Draws without replacement until the pool is empty or the cap is reached; each pick removes
    // the entry and subtracts its weight from the total.
    while (filteredPassiveSkills.Count > 0 && pickedupSkills.Count < maxUniqueSkills)
    {
      float targetWeight = Random.Range(0, totalWeight);
      float currentWeight = 0;
      for (int skillIndex = 0; skillIndex < filteredPassiveSkills.Count; ++skillIndex)
      {
        currentWeight += filteredPassiveSkills[skillIndex].weight;
        // Each draw takes the first mustHave entry in the list, unless the weighted target lands
        // on an earlier entry.
        if (targetWeight <= currentWeight || filteredPassiveSkills[skillIndex].mustHave)
        {
          pickedupSkills.Add(filteredPassiveSkills[skillIndex]);
          totalWeight -= filteredPassiveSkills[skillIndex].weight;
          filteredPassiveSkills.RemoveAt(skillIndex);
          break;
        }
      }
    }

    for (int pickedupSkillIndex = 0; pickedupSkillIndex < pickedupSkills.Count; ++pickedupSkillIndex)
    {
      // Skill levels are stored zero-based, hence the minus one.
      int skillLevel = getSkillLevelByGhostLevel(pickedupSkills[pickedupSkillIndex].minLevel, pickedupSkills[pickedupSkillIndex].maxLevel, ghostData.level) - 1;

      int ghostSkillIndex = -1;
      // If the skill is already listed, its level is overwritten instead of adding a second entry.
      for (int skillIndex = 0; skillIndex < ghostSkill.Count && ghostSkillIndex < 0; ++skillIndex)
      {
        if (ghostSkill[skillIndex].skillId == pickedupSkills[pickedupSkillIndex].skill.Id)
        {
          ghostSkillIndex = skillIndex;
        }
      }

      if (ghostSkillIndex < 0)
      {
        ghostSkill.Add(new GhostSkill(pickedupSkills[pickedupSkillIndex].skill.Id, skillLevel));
      }
      else
      {
        ghostSkill[ghostSkillIndex].skillLevel = skillLevel;
      }
    }
  }

  /// <summary>
  /// Linear interpolation over the ghost level range. With ghostLevelMin 1, ghostLevelMax 11 and a
  /// skill range of 1 to 5, ghost level 6 gives 1 + (int)(4.5 × 0.5) = 3, and level 11 gives 1 +
  /// (int)4.5 = 5. A single-level ghost range returns the midpoint, 3 for 1 to 5, avoiding a
  /// division by zero.
  /// </summary>
  private int getSkillLevelByGhostLevel(int levelMin, int levelMax, int ghostLevel)
  {
    int skillLevel = 0;
    if (ghostLevelMin != ghostLevelMax)
    {
      skillLevel = levelMin + (int)(((levelMax - levelMin) + 0.5f) * ((float)(ghostLevel - ghostLevelMin) / (ghostLevelMax - ghostLevelMin)));
    }
    else
    {
      skillLevel = levelMin + ((levelMax - levelMin) / 2);
    }

    return skillLevel;
  }

  private void generatePassiveSkills(SessionPlayerGhostData ghostData)
  {
    // 9999 acts as no cap, so every passive skill that survives filtering is picked.
    generateSkills(ghostData, passiveSkills, 9999);
  }

  private void generateActiveSkills(SessionPlayerGhostData ghostData)
  {
    generateSkills(ghostData, activeSkills, 3);
  }
  
  private void generateWeaponSkills(SessionPlayerGhostData ghostData)
  {
    // A weapon missing from ghostWeapons keeps level 1, stored as 0.
    int skillLevel = 1;
    for (int weaponIndex = 0; weaponIndex < ghostWeapons.Length; ++weaponIndex)
    {
      if ((int)ghostWeapons[weaponIndex].weaponId == (int)ghostData.weaponId)
      {
        skillLevel = getSkillLevelByGhostLevel(ghostWeapons[weaponIndex].minLevel, ghostWeapons[weaponIndex].maxLevel, ghostData.level);
        break;
      }
    }

    string associatedId = ghostData.weaponId.ToString();
    // Looked up by the weapon id's enum name; the entry is appended without the duplicate check
    // that generateSkills uses.
    Skill skill = GameData.Instance.getSkills().SkillAssociatedSpecsIdDictionary[associatedId];
    ghostData.ghostSkills.Add(new GhostSkill(skill.Id, skillLevel - 1));
  }

  public SessionPlayerGhostData generateGhostProfile(int profileSeed)
  {
    // With the same player level, names and config, a given seed rebuilds the same ghost.
    Random.InitState(profileSeed);

    int playerLevel = Mathf.Clamp(GameData.Instance.getPlayerLevel(), ghostLevelMin, ghostLevelMax);
    // Int Range(-1, 2) yields -1, 0 or 1, so the ghost is up to one level above or below the
    // clamped player level.
    int ghostLevel = Mathf.Clamp(playerLevel - Random.Range(-1, 2), ghostLevelMin, ghostLevelMax);
    EPlayerClassType ghostClass = pickupRandomClass();
    string ghostName;

    if (playersNames == null || playersNames.Count < 5)
    {
      List<string> pickUps = GameData.Instance.getPlayerNames();
      ghostName = pickUps[Random.Range(0, pickUps.Count)];
    }
    else
    {
      ghostName = playersNames[Random.Range(0, playersNames.Count)].Name;
    }

    SessionPlayerGhostData ghostData = new SessionPlayerGhostData(ghostName, ghostLevel, ghostClass, pickupRandomWeapon(ghostLevel), -1);

    ghostData.ghostSkills = new List<GhostSkill>();
    // Passive skills go in first, then active ones, then the weapon skill, all into the list
    // created just above.
    generatePassiveSkills(ghostData);
    generateActiveSkills(ghostData);
    generateWeaponSkills(ghostData);

    // Reseeding keeps the fixed seed from carrying over to later random calls.
    Random.InitState(System.Environment.TickCount);
    return ghostData;
  }

  /// <summary>
  /// Changes the name.
  /// </summary>
  /// <returns>The name.</returns>
  public string ChangeName(string[] playerNames)
  {
    // Starts from the GameData names, replaced by the stored player records when there are at
    // least five.
    List<string> names = GameData.Instance.getPlayerNames();

    if (playersNames != null && playersNames.Count >= 5)
    {
      names = new List<string>();
      for (int i = 0; i < playersNames.Count; i++)
      {
        names.Add(playersNames[i].Name);
      }
    }

    for (int i = 0; i < playerNames.Length; i++)
    {
      // List.Remove drops only the first match, so each passed name excludes one occurrence.
      names.Remove(playerNames[i]);
    }

    if (names.Count > 0)
    {
      return names[Random.Range(0, names.Count)];
    }
    else
    {
      // When every candidate is excluded, the tick count as text becomes the name.
      return System.Environment.TickCount.ToString();
    }

  }
}
