/*
 * Turns a player object into a computer-controlled ghost. initGhostObject swaps the tap-to-move
 * input for ghost movement and AI components and stores the session data. Start then builds skill
 * slots from that data, configures the player components, applies difficulty multipliers and
 * triggers the first respawn, so initGhostObject has to run before Start. Update watches health
 * and fires the registered death callbacks once per death. Respawns go through a coroutine that
 * searches outward from the requested point for terrain, and two console commands respawn or kill
 * the ghost by hand.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GhostHandler : MonoBehaviour
{
  public int teamID = -1;
  public string ghostName = "GHOST";

  private PlayerController _playerController;
  private PlayerHealthHandler _healthHandler;
  /// <summary>
  /// Filled by initActivableSkills with one SkillSlot component per usable ghost skill; empty when
  /// no ghost data was given.
  /// </summary>
  private List<SkillSlot> _ghostActivableSkillSlots;

  /// <summary>
  /// Created on first registration and null until then, which onDeath checks before iterating.
  /// </summary>
  private List<GhostOnDeathDelegate> _onDeathCallbacks;

  private SessionPlayerGhostData _ghostData;
  private Vector3 _initialSpawnPosition;
  /// <summary>
  /// True while a respawn coroutine is pending, so a second request made during the delay or the
  /// terrain search is dropped.
  /// </summary>
  private bool _respawning;
  /// <summary>
  /// Edge flag for Update: set from the frame death is seen until health reports alive again, so
  /// callbacks run once per death.
  /// </summary>
  private bool _onDeathExecuted;
  /// <summary>
  /// Mask for the spawn sphere cast: every layer except the two collider-only layers cleared in
  /// Awake.
  /// </summary>
  private int _raycastMask;
  private int _terrainLayer;

  public delegate void GhostOnDeathDelegate(GhostHandler ghostHandler);

  public void initGhostObject(Vector3 spawnPosition, SessionPlayerGhostData ghostData)
  {
    // GhostMovementHandler added here is fetched later by setPlayerComponents, so this must run
    // before Start.
    Component.Destroy(GetComponent<TapToMove>());
    gameObject.name = "PlayerGhost";
    gameObject.AddComponent<GhostMovementHandler>();
    gameObject.AddComponent<GhostAI>();

    _ghostData = ghostData;
    // With null data the team and name keep their field defaults, and the ghost has no skills.
    if (_ghostData != null)
    {
      teamID = _ghostData.teamID;
      ghostName = _ghostData.name;
      PlayerShootingHandler shootingHandler = GetComponent<PlayerShootingHandler>();
      shootingHandler.setActiveWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(_ghostData.weaponId));

      PlayerLevelupHandler levelupHandled = GetComponent<PlayerLevelupHandler>();
      levelupHandled.SpawnPioneerModel(_ghostData.playerClass);
    }

    _initialSpawnPosition = spawnPosition;
    _respawning = false;
  }

  public void respawn(Vector3 spawnPosition, float delay)
  {
    // StartCoroutine cannot run on an inactive object, so requests made while the object is
    // disabled are ignored, not queued.
    if (gameObject.activeSelf)
    {
      StartCoroutine(respawnCoroutine(spawnPosition, delay));
    }
  }
  
  public bool isRespawning()
  {
    return _respawning;
  }

  public List<SkillSlot> getActivableSkillSlots()
  {
    return _ghostActivableSkillSlots;
  }

  public void addOnDeathCallback(GhostOnDeathDelegate callback)
  {
    if (_onDeathCallbacks == null)
    {
      _onDeathCallbacks = new List<GhostOnDeathDelegate>();
    }

    // A callback registered twice is kept once, so it still runs once per death.
    if (_onDeathCallbacks.Contains(callback))
    {
      return;
    }
    _onDeathCallbacks.Add(callback);
  }

  public void removeOnDeathCallback(GhostOnDeathDelegate callback)
  {
    if (_onDeathCallbacks == null || !_onDeathCallbacks.Contains(callback))
    {
      return;
    }
    _onDeathCallbacks.Remove(callback);
  }

  private void Awake()
  {
    // Sets the bits of the two excluded layers; the next line inverts the mask so the cast hits
    // every other layer.
    _raycastMask = (1 << LayerMask.NameToLayer("ONLY ENEMY COLLIDER")) | (1 << LayerMask.NameToLayer("ColliderPlayerOnly"));
    _raycastMask = ~_raycastMask;
    _terrainLayer = LayerMask.NameToLayer("TerrainPlane");

    _playerController = GetComponent<PlayerController>();
    _healthHandler = GetComponent<PlayerHealthHandler>();
  }
    void Start()
    {
        initActivableSkills();
        setPlayerComponents();

        // The first spawn uses the position stored by initGhostObject, with no delay.
        respawn(_initialSpawnPosition, 0);
        //Create the ghost commands for debugging purposes!
        ConsoleCommandManager.RegisterConsoleCommand("gres", respawnCmd, string.Empty);
        ConsoleCommandManager.RegisterConsoleCommand("gkill", killCmd, string.Empty);
    }

  private void Update()
  {
    // Polled every frame; onDeath runs on the transition into death, and the flag rearms once the
    // ghost is alive again after a respawn.
    if (_healthHandler.isDead())
    {
      if (!_onDeathExecuted)
      {
        _onDeathExecuted = true;
        onDeath();
      }
    }
    else
    {
      _onDeathExecuted = false;
    }
  }

  private void killCmd(string arg)
  {
    _healthHandler.setHealth(0);
  }
  
  /// <summary>
  /// With at least two space-separated values, the first two are parsed as X and Z and the ghost
  /// respawns at that ground point. Otherwise it respawns at the level player's position; an empty
  /// argument splits into one element and takes that path.
  /// </summary>
  private void respawnCmd(string arg)
  {
    Vector3 playerPos = LevelController.Instance.player.transform.position;
    string[] parameters = arg.Split(' ');
    if (parameters.Length >= 2)
    {
      float posX = this.transform.position.x;
      float posZ = this.transform.position.z;
      float.TryParse(parameters[0], out posX);
      float.TryParse(parameters[1], out posZ);

      respawn(new Vector3(posX, 0, posZ), 0);
      return;
    }

    respawn(playerPos, 0);
  }

  private void setGhostDifficultyMultipliers()
  {
    PlayerShootingHandler shootingHandler = GetComponent<PlayerShootingHandler>();
    LiveEvent ev = GameData.Instance.getSessionLiveEvent();
    // Only "COOP" selects the Coop keys; any other event type reads the Versus keys.
    string evType = ev.eventType == "COOP" ? "Coop" : "Versus";
    int ghostLeagueIndex = GameData.Instance.getTournamentLeagueIndex(ev.eventType, ev.eventLevel);

    // Each attribute is a comma-separated list indexed by league. For example, "1.0,1.2,1.5" with
    // league index 4 clamps to index 2 and gives 1.5, and an unparseable entry falls back to 1.0.
    // Invariant culture keeps the decimal point independent of device locale.
    string[] damageMultList = SWRVE.GetResourceAttribute("DifficultyBalance", evType + "GhostDamageMultiplier", "1.0").Split(',');
    if (damageMultList.Length > 0)
    {
      int index = Mathf.Clamp(ghostLeagueIndex, 0, damageMultList.Length - 1);
      float ghostDamageMultiplier = 1.0f;
      if (!float.TryParse(damageMultList[index].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out ghostDamageMultiplier))
      {
        ghostDamageMultiplier = 1.0f;
      }

      // Multiplies onto the existing custom multiplier instead of replacing it.
      shootingHandler.SetCustomDamageMultiplier(shootingHandler.GetCustomDamagerMultiplier() * ghostDamageMultiplier);
    }

    string[] healthMultList = SWRVE.GetResourceAttribute("DifficultyBalance", evType + "GhostHealthMultiplier", "1.0").Split(',');
    if (healthMultList.Length > 0)
    {
      int index = Mathf.Clamp(ghostLeagueIndex, 0, healthMultList.Length - 1);
      float ghostHealthMultiplier = 1.0f;
      if (!float.TryParse(healthMultList[index].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out ghostHealthMultiplier))
      {
        ghostHealthMultiplier = 1.0f;
      }

      // The product is truncated: a max health of 150 with multiplier 1.25 becomes 187.
      _healthHandler.setMaxHealth((int)(_healthHandler.getMaxHealth() * ghostHealthMultiplier));
    }
  }
  
  private void setPlayerComponents()
  {
    _playerController.setPlayerName(ghostName);
    if (teamID == -1)
    {
      // The int Random.Range excludes its upper bound, so an unassigned team becomes 1 to 15,
      // never 0.
      teamID = UnityEngine.Random.Range(1, 16);
    }
    _playerController.setPlayerColor(teamID);
    _playerController.setShowingEndResults(false);
    _playerController.setAutoTargeting(true);

    // Team 0 is the only team given the FLOWER health type.
    _healthHandler.type = (teamID == 0 ? HealthType.FLOWER : HealthType.GHOST);
    _healthHandler.disableLowHPEffect();

    PlayerShootingHandler shootingHandler = GetComponent<PlayerShootingHandler>();
    shootingHandler.targetingIndicatorPrefab = null;
    shootingHandler.setAutoAttack(true);
    shootingHandler.attackButton = null;

    GhostMovementHandler movementHandler = GetComponent<GhostMovementHandler>();
    movementHandler.shootingMovementModifier = 1.0f;

    _playerController.objectiveIndicator.gameObject.SetActive(false);

    // Runs last, scaling damage and health on top of the values configured above.
    setGhostDifficultyMultipliers();
  }

  private void initActivableSkills()
  {
    List<SkillIds> allSkillIds = new List<SkillIds>();
    // The null check in the loop condition leaves the list empty when no ghost data was supplied.
    for (int skillIndex = 0; _ghostData != null && skillIndex < _ghostData.ghostSkills.Count; ++skillIndex)
    {
      Skill skill = GameData.Instance.getSkills().SkillsDictionary[_ghostData.ghostSkills[skillIndex].skillId];
      SkillIds id = ListConfig<SkillSpecs, SkillIds>.getIdByStringId(skill.AssociatedSpecsId);
      // Skills whose associated specs id maps to PLAYER_SKILL_NONE get no slot.
      if (id != SkillIds.PLAYER_SKILL_NONE)
      {
        allSkillIds.Add(id);
      }
    }

    _ghostActivableSkillSlots = new List<SkillSlot>();
    for (int skillIdIndex = 0; skillIdIndex < allSkillIds.Count; ++skillIdIndex)
    {
      SkillSpecs specs = ListConfig<SkillSpecs, SkillIds>.getSpecs(allSkillIds[skillIdIndex]);
      // Creates the specs pool only if missing, so ghosts sharing a skill reuse one pool.
      if (!ListConfig<SkillSpecs, SkillIds>.PoolExists(specs))
      {
        ListConfig<SkillSpecs, SkillIds>.AddNewElementsToPool(specs);
      }

      SkillSlot slot = this.gameObject.AddComponent<SkillSlot>();
      slot.init(specs, this.gameObject);
      slot.playerHealthHandler = _healthHandler;
      _ghostActivableSkillSlots.Add(slot);
    }
  }

  private void onDeath()
  {
    if (_onDeathCallbacks != null)
    {
      // Callbacks run in registration order, and each receives this handler.
      for (int callbackIndex = 0; callbackIndex < _onDeathCallbacks.Count; ++callbackIndex)
      {
        _onDeathCallbacks[callbackIndex].Invoke(this);
      }
    }
  }

  private IEnumerator respawnCoroutine(Vector3 spawnPosition, float delay)
  {
    // Drops overlapping respawns; the flag clears only after a terrain point is found.
    if (_respawning)
    {
      yield break;
    }
    _respawning = true;

    yield return new WaitForSeconds(delay);

    // Spiral search. The first probe is straight above the spawn point at offset 0, and each miss
    // turns 30 degrees. Each completed turn widens the radius by one unit and waits a frame, so
    // offset 0 is tried once, the first ring holds eleven probes and later rings twelve.
    const float CIRCLE_MAX_ANGLE = 360.0f;
    float angle = CIRCLE_MAX_ANGLE;
    float spawnOffset = 0;
    while (true)
    {
      // Each probe starts 20 units above the spawn height and casts a radius-1 sphere down up to
      // 100 units.
      Vector3 pos = spawnPosition + Vector3.up * 20 + Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * spawnOffset;
      RaycastHit hitTile;
      if (Physics.SphereCast(pos, 1.0f, Vector3.down, out hitTile, 100, _raycastMask))
      {
        // A hit on anything other than the terrain layer counts as a miss, and the search moves
        // on.
        if (hitTile.collider.gameObject.layer == _terrainLayer)
        {
          // The height is set to 0 regardless of where the terrain was hit.
          spawnPosition = new Vector3 (pos.x, 0, pos.z);
          break;
        }
      }
      angle += 30.0f;
      if (angle >= CIRCLE_MAX_ANGLE)
      {
        angle -= CIRCLE_MAX_ANGLE;
        ++spawnOffset;
        yield return null;
      }
    }

    _respawning = false;
    _playerController.respawnPlayer(spawnPosition);
  }
}
