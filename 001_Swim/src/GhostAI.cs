/*
 * Drives a computer-controlled player by utility scoring. Whenever one of its timers is due,
 * Update refreshes shared state: the player list, the active collectibles, and cached health,
 * overheat, threat and range factors. It then lets each activable skill decide whether to fire,
 * and scores every registered action, keeping the highest positive score. The winning action's
 * delegate runs at most every 0.2 seconds and steers the character by handing targets to the
 * movement and shooting components. Evaluators store the object they pick in fields, so each
 * action method relies on its own evaluator having run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostAI : MonoBehaviour
{
    private PlayerSkillsData _skillsData;
    private PlayerHealthHandler _healthHandler;
    private GhostMovementHandler _movementHandler;
    private PlayerShootingHandler _shootingHandler;
    private GhostHandler _ghostHandler;
    private PlayerController _playerController;

    private HealthType _enemyHealthType;


    /// <summary>
    /// Pairs a scoring function with the behaviour it triggers. Update calls evaluateDelegate on
    /// every candidate and actionDelegate only on the winner; the name is not read by the selection
    /// logic.
    /// </summary>
    private class GhostAIAction
    {
        public string actionName;
        public ActionDelegate actionDelegate;
        public EvaluateDelegate evaluateDelegate;

        public GhostAIAction(string actionName, ActionDelegate actionDelegate, EvaluateDelegate evaluateDelegate)
        {
            this.actionName = actionName;
            this.actionDelegate = actionDelegate;
            this.evaluateDelegate = evaluateDelegate;
        }
    }

    /// <summary>
    /// Links one activable skill slot to a yes/no test. The slot is activated when the test returns
    /// true and the slot is not cooling down.
    /// </summary>
    private class GhostAIActivableSkill
    {
        public SkillSlot skillSlot;
        public SkillEvaluteDelegate evaluateDelegate;

        public GhostAIActivableSkill(SkillSlot skillSlot, SkillEvaluteDelegate evaluateDelegate)
        {
            this.skillSlot = skillSlot;
            this.evaluateDelegate = evaluateDelegate;

        }
    }

    private enum RespawnableItemType
    {
        ITEM_HEALTH,
        ITEM_DAMAGE,
        ITEM_SPEED,
        ITEM_COOLDOWN
    }

    /// <summary>
    /// Spawn location of a pickup read from the level config, with the 2D config coordinates mapped
    /// onto the XZ ground plane at height zero.
    /// </summary>
    private class ItemInfo
    {
        public RespawnableItemType type;
        public Vector3 position;
        public ItemInfo(Vector2 position, RespawnableItemType type)
        {
            this.position = new Vector3(position.x, 0f, position.y);
            this.type = type;
        }
    }

    /// <summary>
    /// Static level layout, filled once by buildMapInfo. Of its two lists, only items is read
    /// later, by the deathmatch branch of the minefield check.
    /// </summary>
    private class MapInfo
    {
        public List<Vector3> playerSpawns;
        public List<ItemInfo> items;
        public MapInfo()
        {
            playerSpawns = new List<Vector3>();
            items = new List<ItemInfo>();
        }
    }

    private bool _isDeathmatch;
    private MapInfo _mapInfo;
    private Collider _collider;
    private float _sphereCastRadius;
    private int _raycastMask;
    private int _terrainLayer;
    /// <summary>
    /// Restarts the decision timers: action scoring and execution wait one second, skill checks
    /// wait 1.1 seconds, and the per-action throttles are due at once. Cached recon and chase
    /// targets and the stimpack end time are cleared, so no target or effect carries over.
    /// </summary>
    public void reset()
    {
        _evaluateActionsTime = Time.time + 1f;
        _executeActionTime = Time.time + 1f;
        _bestAction = null;
        _lastExecutedAction = null;
        _evaluateActivableSkillsTime = Time.time + 1.1f;
        _reconNextTime = Time.time;
        _reconTargetPosition = null;


        _attackLosCheckTime = Time.time;
        _retreatAreaCheckTime = Time.time;
        _chaseTargetCheckTime = Time.time;
        _chaseLosCheckTime = Time.time;
        _chaseTarget = null;

        _stimpackEndTime = 0;
    }

    /// <summary>
    /// Candidate behaviours in registration order. Update accepts a score that merely equals the
    /// best so far, so a later entry wins ties.
    /// </summary>
    List<GhostAIAction> actions;
    /// <summary>
    /// A score of zero or less means the action is not a candidate this pass; higher positive
    /// scores win.
    /// </summary>
    private delegate float EvaluateDelegate();
    private delegate void ActionDelegate();

    /// <summary>
    /// Winner of the latest scoring pass. It stays set between passes so the executor can repeat it
    /// every 0.2 seconds without rescoring.
    /// </summary>
    private GhostAIAction _bestAction;
    /// <summary>
    /// Compared against a fresh winner to decide whether execution should start immediately or keep
    /// its current rhythm.
    /// </summary>
    private GhostAIAction _lastExecutedAction;

    private float _evaluateActionsTime;
    private float _executeActionTime;

    /// <summary>
    /// Cached by computeBaseFactors and read by every evaluator. They reflect the moment of the
    /// last refresh, not the current frame.
    /// </summary>
    private float _healthValue;
    private float _healthFactor;
    private float _overheatFactor;
    private float _threatValueInArea;
    private bool _isInAttackRange;

    /// <summary>
    /// Both lists are cleared and refilled on each refresh, so they only ever hold collectibles
    /// that were active at that moment.
    /// </summary>
    private List<ItemHealth> _itemsHealth;
    private List<RespawnableItem> _itemsPowerUps;
    /// <summary>
    /// Rebuilt on every refresh and read by the coop revive and help evaluators.
    /// </summary>
    private List<PlayerHealthHandler> _players;

    /// <summary>
    /// Registers six base actions, plus four coop-only ones when the live event is coop. The
    /// registration order here decides which action wins a tie.
    /// </summary>
    void initActions()
    {
        actions = new List<GhostAIAction>();

        // recon
        actions.Add(new GhostAIAction("recon", reconAction, evaluateReconAction));

        // attack
        actions.Add(new GhostAIAction("attack", attackAction, evaluteAttackAction));

        // retreat
        actions.Add(new GhostAIAction("retreat", retreatAction, evaluateRetreatAction));

        // chase
        actions.Add(new GhostAIAction("chase", chaseAction, evaluateChaseAction));

        // get health item
        actions.Add(new GhostAIAction("getHealthItem", getHealthItemAction, evaluateGetHealthItemAction));

        actions.Add(new GhostAIAction("getPowerUpItem", getPowerUpItemAction, evaluateGetPowerUpItemAction));

        // coop only
        if (GameData.Instance.isLiveEventCoop())
        {
            actions.Add(new GhostAIAction("revivePlayer", revivePlayerAction, evaluateRevivePlayerAction));
            actions.Add(new GhostAIAction("helpPlayer", helpPlayerAction, evaluateHelpPlayerAction));
            actions.Add(new GhostAIAction("repairTurret", repairTurretAction, evaluateRepairTurretAction));
            actions.Add(new GhostAIAction("defendObjective", defendObjectiveAction, evaluateDefendObjectiveAction));
        }
    }

    void buildMapInfo()
    {
        _mapInfo = new MapInfo();
        // The level config is loaded from the path named by the session's live event. Spawn
        // positions are converted from 2D config coordinates to the XZ plane.
        LiveEventLevelConfig levelConfig = Resources.Load<LiveEventLevelConfig>(GameData.Instance.getSessionLiveEvent().mapConfig);
        for (int i = 0; i < levelConfig.spawnPositions.Count; i++)
        {
            _mapInfo.playerSpawns.Add(new Vector3(levelConfig.spawnPositions[i].x, 0f, levelConfig.spawnPositions[i].y));
        }

        for (int i = 0; i < levelConfig.items.Count; i++)
        {
            // Items are classified by the first matching substring of their prefab path, tested in
            // the order health, damage, speed, cooldown. Any prefab matching none of them is
            // skipped.
            if (levelConfig.items[i].prefabPath.Contains("ItemHealth"))
            {
                _mapInfo.items.Add(new ItemInfo(levelConfig.items[i].position, RespawnableItemType.ITEM_HEALTH));
            }
            else if (levelConfig.items[i].prefabPath.Contains("ItemDamage"))
            {
                _mapInfo.items.Add(new ItemInfo(levelConfig.items[i].position, RespawnableItemType.ITEM_DAMAGE));
            }
            else if (levelConfig.items[i].prefabPath.Contains("ItemSpeed"))
            {
                _mapInfo.items.Add(new ItemInfo(levelConfig.items[i].position, RespawnableItemType.ITEM_SPEED));
            }
            else if (levelConfig.items[i].prefabPath.Contains("ItemCooldown"))
            {
                _mapInfo.items.Add(new ItemInfo(levelConfig.items[i].position, RespawnableItemType.ITEM_COOLDOWN));
            }
        }
    }

    void Start()
    {
        // These lines build a mask of every layer except the two named collider layers. All sphere
        // casts here (line of sight, recon, retreat) therefore pass through those layers.
        _raycastMask = 1 << LayerMask.NameToLayer("ONLY ENEMY COLLIDER");
        _raycastMask |= 1 << LayerMask.NameToLayer("ColliderPlayerOnly");
        _raycastMask = ~_raycastMask;
        _terrainLayer = LayerMask.NameToLayer("TerrainPlane");
        _collider = GetComponent<Collider>();
        // Sphere-cast radius is a quarter of the collider's bounds width times the X scale; for
        // example, a width of 2 at scale 1 gives 0.5.
        _sphereCastRadius = (_collider.bounds.size.x / 4f) * transform.localScale.x;

        _healthHandler = GetComponent<PlayerHealthHandler>();
        _skillsData = GetComponent<PlayerSkillsData>();
        _movementHandler = GetComponent<GhostMovementHandler>();
        _shootingHandler = GetComponent<PlayerShootingHandler>();
        _ghostHandler = GetComponent<GhostHandler>();
        _playerController = GetComponent<PlayerController>();
        // Only objects whose health type is hostile count as enemies in the area and threat
        // queries.
        _enemyHealthType = HealthType.TYPE_HOSTILE;
        _isDeathmatch = GameData.Instance.isLiveEventVersus();

        // initActivableSkills needs _ghostHandler, fetched above. reset must come last because it
        // sets the timers that Update waits on.
        buildMapInfo();
        initActions();
        initActivableSkills();
        reset();

        // The first deathmatch minefield position check is held back five seconds; reset does not
        // touch this timer.
        _minefieldDeployPointCheckTime = Time.time + 5f;
    }

    /// <summary>
    /// Fills the cached factors that every skill and action evaluator reads, so Update calls it
    /// before either kind of evaluation. Each factor is scaled so that 1 favours aggressive actions
    /// and 0 suppresses them.
    /// </summary>
    void computeBaseFactors()
    {
        float x = 0f;

        // healthValue
        _healthValue = _healthHandler.getHealthPercentage();

        // overheat
        x = _shootingHandler._overheatHandler.WeaponTemperature / _shootingHandler._overheatHandler.OverheatWeaponTemperature;
        // Stays near 1 until the weapon is quite hot, then drops to 0 at full overheat. At half
        // temperature, x^5 = 0.03125 gives about 0.998; at 0.8, x^5 = 0.328 gives about 0.758; at
        // 1.0 the cosine is -1, giving 0.
        _overheatFactor = (1f + Mathf.Cos(Mathf.PI * x * x * x * x * x)) * 0.5f;

        // healthFactor
        x = 1f - _healthValue;
        // Falls off faster as health gets lower: health 0.5 gives 1 - 0.25 = 0.75, while health
        // 0.2 gives 1 - 0.64 = 0.36.
        _healthFactor = 1f - x * x;

        // threatValue
        _threatValueInArea = getThreatValueInArea(transform.position);

        // inAttackRange
        _isInAttackRange = _shootingHandler.isInAttackRange();
    }

    void buildListOfItems()
    {
        // Both lists are created together once and reused afterwards; clearing them avoids
        // allocating new lists on each refresh.
        if (_itemsHealth == null)
        {
            _itemsHealth = new List<ItemHealth>();
            _itemsPowerUps = new List<RespawnableItem>();
        }

        _itemsHealth.Clear();
        _itemsPowerUps.Clear();

        List<CollectibleHandler> collectibles = CollectibleHandler.getCollectibles();

        for (int i = 0; i < collectibles.Count; i++)
        {
            if (collectibles[i].gameObject.activeSelf)
            {
                // An object with ItemHealth goes only into the health list, even if it also
                // carries a RespawnableItem. Inactive collectibles are ignored entirely.
                ItemHealth itemHealth = collectibles[i].gameObject.GetComponent<ItemHealth>();
                if (itemHealth)
                {
                    _itemsHealth.Add(itemHealth);
                }
                else
                {
                    RespawnableItem itemPowerUp = collectibles[i].gameObject.GetComponent<RespawnableItem>();
                    if (itemPowerUp)
                    {
                        _itemsPowerUps.Add(itemPowerUp);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Allocates a fresh list on each call and stores every player's PlayerHealthHandler, this
    /// ghost included. The help evaluator skips this ghost explicitly; the revive evaluator does
    /// not.
    /// </summary>
    void registerPlayers()
    {
        _players = new List<PlayerHealthHandler>();
        List<GameObject> players = LevelController.Instance.getPlayers();
        for (int i = 0; i < players.Count; i++)
        {
            _players.Add(players[i].GetComponent<PlayerHealthHandler>());
        }
    }

    void Update()
    {
        // While dead or disabled the timers stop being checked. On return, all overdue timers fire
        // on the first frame.
        if (_healthHandler.isDead() || _playerController.isPlayerDisabled())
        {
            return;
        }

        // The shared refresh runs only when at least one timer is due. Cached data is therefore at
        // most about 0.2 seconds old when evaluators read it.
        if (Time.time >= _evaluateActionsTime || Time.time >= _executeActionTime || Time.time >= _evaluateActivableSkillsTime)
        {
            registerPlayers();
            buildListOfItems();
            computeBaseFactors();

            if (Time.time >= _evaluateActivableSkillsTime)
            {
                _evaluateActivableSkillsTime = Time.time + 0.2f;
                evaluateActivableSkills();
            }

            if (Time.time >= _evaluateActionsTime)
            {
                _evaluateActionsTime = Time.time + 0.2f;
                // The winner is cleared each pass. If no action scores above zero, nothing
                // executes until a later pass finds a candidate.
                _bestAction = null;
                float bestValue = 0f;
                for (int i = 0; i < actions.Count; i++)
                {
                    float value = actions[i].evaluateDelegate();

                    // With equal scores the later action wins. For example, attack and retreat
                    // both scoring 0.6 would pick retreat, because it is registered after attack.
                    if (value > 0 && value >= bestValue)
                    {
                        bestValue = value;
                        _bestAction = actions[i];
                    }
                }

                // A change of winner makes execution due immediately instead of waiting out the
                // remaining interval. Keeping the same winner keeps its 0.2 second rhythm.
                if (_bestAction != null && _bestAction != _lastExecutedAction)
                {
                    _executeActionTime = Time.time;
                }
            }

            if (_bestAction != null && Time.time >= _executeActionTime)
            {
                _executeActionTime = Time.time + 0.2f;
                _lastExecutedAction = _bestAction;

                if (_bestAction.actionDelegate != null)
                {
                    _bestAction.actionDelegate();
                }
            }
        }
    }

    List<GhostAIActivableSkill> _activableSkills;
    private float _evaluateActivableSkillsTime;

    /// <summary>
    /// Maps each activable slot on the ghost to an evaluator by skill id. Slots whose ids are not
    /// listed get no entry and are never fired by this class; both turret ids share one evaluator.
    /// </summary>
    void initActivableSkills()
    {
        _activableSkills = new List<GhostAIActivableSkill>();

        List<SkillSlot> skillSlots = _ghostHandler.getActivableSkillSlots();
        for (int i = 0; i < skillSlots.Count; i++)
        {
            switch (skillSlots[i].id)
            {
                case SkillIds.PLAYER_SKILL_HEALTH_PACK:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateHealthPackSkill));
                    break;
                case SkillIds.PLAYER_SKILL_STIMPACK:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateStimpackSkill));
                    break;
                case SkillIds.PLAYER_SKILL_TURRET_BASIC:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateTurretSkill));
                    break;
                case SkillIds.PLAYER_SKILL_ENERGY_TURRET:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateTurretSkill));
                    break;
                case SkillIds.PLAYER_SKILL_GRENADE:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateGrenadeSkill));
                    break;
                case SkillIds.PLAYER_SKILL_FREEZING_GRENADE:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateFreezingGrenadeSkill));
                    break;
                case SkillIds.PLAYER_SKILL_FRAG_MINEFIELD:
                    // Fixed deploy spots read only by the deathmatch branch of
                    // evaluateMinefieldSkill. The list exists only when the ghost carries this
                    // skill, which is also the only case in which that evaluator is registered.
                    _minefieldDeploySpots = new List<Vector3>();
                    _minefieldDeploySpots.Add(new Vector3(31f, 0f, 44f));
                    _minefieldDeploySpots.Add(new Vector3(76f, 0f, 50.5f));
                    _minefieldDeploySpots.Add(new Vector3(44f, 0f, 34f));
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateMinefieldSkill));
                    break;
                case SkillIds.PLAYER_SKILL_AIR_STRIKE:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateAirStrikeSkill));
                    break;
                case SkillIds.PLAYER_SKILL_HOMING_NEEDLE:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateHomingNeedleSkill));
                    break;
                case SkillIds.PLAYER_SKILL_ASSISTANT_DRONE:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateAssistantDroneSkill));
                    break;
                case SkillIds.PLAYER_SKILL_HOMING_MISSILES:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateHomingMissilesSkill));
                    break;
                case SkillIds.PLAYER_SKILL_SPACE_SWORD:
                    _activableSkills.Add(new GhostAIActivableSkill(skillSlots[i], evaluateSpaceSwordSkill));
                    break;
            }
        }
    }

    void evaluateActivableSkills()
    {
        // Several skills can fire on the same refresh. Cooldown is tested first, so an evaluator
        // with side effects, such as the stimpack one, runs only when its slot is usable.
        for (int i = 0; i < _activableSkills.Count; i++)
        {
            if (!_activableSkills[i].skillSlot.isInCooldown() && _activableSkills[i].evaluateDelegate())
            {
                _activableSkills[i].skillSlot.activated();
            }
        }
    }

    delegate bool SkillEvaluteDelegate();

    bool evaluateHealthPackSkill()
    {
        string skillId = GameData.Instance.getSkills().HealthPack.Id;
        // The skill value divided by 100 is the fraction of health restored. With a value of 30
        // the fraction is 0.3, so the pack fires at health below 0.7 or below 0.33, whichever
        // threshold is higher.
        float pointsRestoredByLifeAmount = _skillsData.getSkillValue(skillId, 0, GameData.Instance.getSkills().HealIncreaseUpgrade) / 100f;
        if (_healthValue < 0.33f || _healthValue < (1f - pointsRestoredByLifeAmount))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Expected end of the current stimpack effect, set when the stimpack evaluator requests
    /// activation. The attack, retreat, chase, revive, help and repair evaluators read it through
    /// stimpackTimeleft.
    /// </summary>
    private float _stimpackEndTime;

    /// <summary>
    /// Seconds remaining, never negative; it is zero after reset or once the effect ends.
    /// </summary>
    float stimpackTimeleft()
    {
        return Mathf.Clamp(_stimpackEndTime - Time.time, 0f, float.MaxValue);
    }

    bool evaluateStimpackSkill()
    {
        // Requires at least some threat nearby (0.1) and health below a quarter. On activation,
        // the end time is recorded from the skill's duration value.
        if (_threatValueInArea < 0.1f)
        {
            return false;
        }
        bool activate = false;


        if (_healthValue < 0.25f)
        {
            activate = true;
        }

        if (activate)
        {
            string skillId = GameData.Instance.getSkills().Stimpack.Id;
            float activeDuration = _skillsData.getSkillValue(skillId, 0, GameData.Instance.getSkills().DurationIncreaseUpgrade);
            _stimpackEndTime = Time.time + activeDuration;
        }

        return activate;
    }

    bool evaluateTurretSkill()
    {
        if (_threatValueInArea == 0f)
        {
            return false;
        }

        // Averages area threat with missing health. For example, threat 0.6 and health 0.5 give
        // 0.55, which fires; threat 0.4 and health 0.6 give 0.4, which does not.
        float turretSkillValue = (_threatValueInArea + (1f - _healthValue)) * 0.5f;
        if (turretSkillValue >= 0.5f)
        {
            return true;
        }

        return false;
    }

    bool evaluateGrenadeSkill()
    {
        // Needs threat, an attack range hit and a living, non-invulnerable shooting target before
        // any mode-specific test runs.
        if (_threatValueInArea == 0f || !_isInAttackRange)
        {
            return false;
        }

        GameObject target = _shootingHandler.getTarget();
        if (target == null)
        {
            return false;
        }

        HealthHandler healthHandler = target.GetComponent<HealthHandler>();
        if (healthHandler.isDead() || healthHandler.isGodModeActive())
        {
            return false;
        }

        if (_isDeathmatch)
        {
            // In deathmatch, the grenade only fires on a target between 10% and 40% health, and
            // only when average threat and missing health reach 0.35. For example, threat 0.3 and
            // health 0.5 give 0.4, which fires.
            if (healthHandler.getHealthPercentage() < 0.4f && healthHandler.getHealthPercentage() >= 0.1f)
            {
                // disincentivate if threatIndex is low and my health is high
                float grenadeSkillValue = (_threatValueInArea + (1f - _healthValue)) * 0.5f;
                if (grenadeSkillValue >= 0.35f)
                {
                    return true;
                }
            }
        }
        else
        {
            if (_threatValueInArea >= 1.5f)
            {

                // In coop, counts enemies within 4 units of the target and adds area threat. For
                // example, threat 2 with 4 enemies clustered there reaches 6 and fires.
                int numEnemiesInRange = getEnemiesInArea(target.transform.position, 4f).Count;
                float grenadeSkillValue = _threatValueInArea + numEnemiesInRange;
                if (grenadeSkillValue >= 6f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool evaluateFreezingGrenadeSkill()
    {
        if (evaluateGrenadeSkill())
        {
            return true;
        }

        // Falls back to a higher bar when the plain grenade test fails: threat 1.0 with health 0.5
        // gives 0.75, which fires.
        if (_isInAttackRange)
        {
            // disincentivate if threatIndex is low and my health is high
            float freezingGrenadeSkillValue = (_threatValueInArea + (1f - _healthValue)) * 0.5f;
            if (freezingGrenadeSkillValue >= 0.7f)
            {
                return true;
            }
        }

        return false;
    }

    private float _minefieldDeployPointCheckTime;
    private List<Vector3> _minefieldDeploySpots;

    bool evaluateMinefieldSkill()
    {
        if (_isDeathmatch)
        {
            // The position tests run at most every 1.05 seconds. Distances are compared squared,
            // so the 2-unit radius is tested against 4 and the 4-unit item radius against 16.
            if (Time.time >= _minefieldDeployPointCheckTime)
            {
                _minefieldDeployPointCheckTime = Time.time + 1.05f;
                for (int i = 0; i < _minefieldDeploySpots.Count; i++)
                {
                    float distance = (_minefieldDeploySpots[i] - transform.position).sqrMagnitude;
                    if (distance < (2f * 2f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < _mapInfo.items.Count; i++)
                {
                    // Only damage and speed item spawns from the map config count, whether or not
                    // the item is currently present.
                    if (_mapInfo.items[i].type == RespawnableItemType.ITEM_DAMAGE || _mapInfo.items[i].type == RespawnableItemType.ITEM_SPEED)
                    {
                        float distance = (_mapInfo.items[i].position - transform.position).sqrMagnitude;
                        if (distance < (4f * 4f))
                        {
                            return true;
                        }
                    }
                }
            }

            // Outside the check window, or when no spot or item is close, deathmatch relies on the
            // threat test alone.
            return _threatValueInArea >= 1.5f;
        }
        else
        {
            if (_threatValueInArea >= 1.5f)
            {
                // The coop count is taken in a 15-unit circle around the ghost itself, unlike the
                // grenade, which counts around the target.
                int numEnemiesInRange = getEnemiesInArea(transform.position, 15f).Count;
                float minefieldSkillValue = _threatValueInArea + numEnemiesInRange;
                if (minefieldSkillValue >= 6f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool evaluateAirStrikeSkill()
    {
        if (_threatValueInArea == 0f || !_isInAttackRange)
        {
            return false;
        }

        GameObject target = _shootingHandler.getTarget();
        if (target == null)
        {
            return false;
        }

        HealthHandler healthHandler = target.GetComponent<HealthHandler>();
        if (healthHandler.isDead() || healthHandler.isGodModeActive())
        {
            return false;
        }

        if (_isDeathmatch)
        {
            // The air strike waits for a target between 20% and 60% health and needs a combined
            // value of 0.6. For example, threat 0.8 and health 0.6 give exactly 0.6, which fires.
            if (healthHandler.getHealthPercentage() < 0.6f && healthHandler.getHealthPercentage() >= 0.2f)
            {
                // disincentivate if threatIndex is low and my health is high
                float grenadeSkillValue = (_threatValueInArea + (1f - _healthValue)) * 0.5f;
                if (grenadeSkillValue >= 0.6f)
                {
                    return true;
                }
            }
        }
        else
        {
            if (_threatValueInArea >= 1.5f)
                {
                int numEnemiesInRange = getEnemiesInArea(target.transform.position, 4f).Count;
                float grenadeSkillValue = _threatValueInArea + numEnemiesInRange;
                if (grenadeSkillValue >= 6f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    bool evaluateHomingNeedleSkill()
    {
        // A stricter threat floor of 0.6 than the other attack skills, but no health or crowd test
        // once a living, non-invulnerable target exists.
        if (_threatValueInArea < 0.6f || !_isInAttackRange)
        {
            return false;
        }

        GameObject target = _shootingHandler.getTarget();
        if (target == null)
        {
            return false;
        }

        HealthHandler healthHandler = target.GetComponent<HealthHandler>();
        if (healthHandler.isDead() || healthHandler.isGodModeActive())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the same conditions as the homing needle.
    /// </summary>
    bool evaluateAssistantDroneSkill()
    {
        return evaluateHomingNeedleSkill();
    }

    /// <summary>
    /// Uses the same conditions as the homing needle.
    /// </summary>
    bool evaluateHomingMissilesSkill()
    {
        return evaluateHomingNeedleSkill();
    }

    bool evaluateSpaceSwordSkill()
    {
        if (_threatValueInArea == 0f || !_isInAttackRange)
        {
            return false;
        }

        GameObject target = _shootingHandler.getTarget();
        if (target == null)
        {
            return false;
        }

        HealthHandler healthHandler = target.GetComponent<HealthHandler>();
        if (healthHandler.isDead() || healthHandler.isGodModeActive())
        {
            return false;
        }

        if (_isDeathmatch)
        {
            // Only in deathmatch does this skill also require a clear sphere-cast line to the
            // target.
            if (!isObjectInLineOfSight(target))
            {
                return false;
            }

            if (healthHandler.getHealthPercentage() < 0.6f && healthHandler.getHealthPercentage() >= 0.2f)
            {
                // disincentivate if threatIndex is low and my health is high
                float spaceSwordSkillValue = (_threatValueInArea + (1f - _healthValue)) * 0.5f;
                if (spaceSwordSkillValue >= 0.5f)
                {
                    return true;
                }
            }
        }
        else
        {
            if (_threatValueInArea >= 1.5f)
            {
                int numEnemiesInRange = getEnemiesInArea(target.transform.position, 4f).Count;
                float grenadeSkillValue = _threatValueInArea + numEnemiesInRange;
                if (grenadeSkillValue >= 6f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Works on the ground plane, ignoring height. It skips this ghost, inactive objects, objects
    /// without a health handler, non-hostile types and dead ones.
    /// </summary>
    List<ObjectInfo> getEnemiesInArea(Vector3 origin, float radius)
    {
        Vector2 origin2d = new Vector2(origin.x, origin.z);
        Vector2 object2d = new Vector2();
        List<ObjectInfo> objects = LevelInfo.Instance.getObjects();
        List<ObjectInfo> result = new List<ObjectInfo>();
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].obj == gameObject)
            {
                continue;
            }

            // check if is active
            if (!objects[i].obj.activeSelf)
            {
                continue;
            }

            if (objects[i].healthHandler)
            {
                // check if its a enemy
                if (objects[i].healthHandler.type != _enemyHealthType)
                {
                    continue;
                }

                // check if its alive
                if (objects[i].healthHandler.isDead())
                {
                    continue;
                }
                object2d.Set(objects[i].obj.transform.position.x, objects[i].obj.transform.position.z);

                // is in range
                if ((object2d - origin2d).sqrMagnitude < (radius + objects[i].colliderRadius) * (radius + objects[i].colliderRadius))
                {
                    result.Add(objects[i]);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the closest enemy by flat distance within searchDistance, or null when none is in
    /// range.
    /// </summary>
    GameObject findNearestTarget(float searchDistance)
    {
        GameObject target = null;
        float minDistance = float.MaxValue;
        List<ObjectInfo> objectInfos = getEnemiesInArea(transform.position, searchDistance);
        for (int i = 0; i < objectInfos.Count; i++)
        {

            float distanceSqr = new Vector2(objectInfos[i].obj.transform.position.x - transform.position.x,
                                  objectInfos[i].obj.transform.position.z - transform.position.z).sqrMagnitude;

            if (distanceSqr < minDistance)
            {
                minDistance = distanceSqr;
                target = objectInfos[i].obj;
            }
        }

        return target;
    }

    GameObject findNearestTarget()
    {
        // With float.MaxValue as the radius, (radius + colliderRadius) squared overflows to
        // infinity in the range test, so every living hostile qualifies.
        return findNearestTarget(float.MaxValue);
    }

    private const float THREAT_DISTANCE = 15f;

    // normalized from [0..1]
    float getThreatValue(ObjectInfo obj)
    {
        float hpRatio = obj.healthHandler.getHealthPercentage() * Mathf.Clamp((float)obj.healthHandler.getMaxHealth() / (float)_healthHandler.getMaxHealth(), 0f, 1f);
        float objHpValue = Mathf.Sqrt(hpRatio);
        float dmgRatio = obj.attackHandler ? Mathf.Clamp(obj.attackHandler.getDamage() / _shootingHandler.getDamage(), 0f, 1f) : 0f;
        return objHpValue * dmgRatio;
    }

    // normalized from [0..1]
    float getThreatValue(ObjectInfo obj, float distance)
    {
        // Fades threat linearly to zero at 15 units, or by the cube for enemies with a range of at
        // least 2. At 7.5 units a melee enemy keeps 0.5 of its threat, while a ranged one keeps 1
        // - 0.125 = 0.875.
        float value = Mathf.Clamp(distance / THREAT_DISTANCE, 0f, 1f);

        // if ranged prioritize it
        if (obj.attackHandler && obj.attackHandler.getRange() >= 2f)
        {
            value = value * value * value;
        }

        float distanceValue = (1f - value);
        return getThreatValue(obj) * distanceValue;
    }

    /// <summary>
    /// Sums per-enemy threat, so the total can exceed 1; three enemies at 0.6 each give 1.8,
    /// clearing the 1.5 checks used by several skills.
    /// </summary>
    float getThreatValueInArea(Vector3 origin)
    {
        float threatValue = 0f;
        Vector2 origin2d = new Vector2(origin.x, origin.z);
        Vector2 object2d = new Vector2();
        List<ObjectInfo> objects = LevelInfo.Instance.getObjects();
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].obj == gameObject)
            {
                continue;
            }

            // check if is active
            if (!objects[i].obj.activeSelf)
            {
                continue;
            }

            if (objects[i].healthHandler)
            {
                // check if its a enemy
                if (objects[i].healthHandler.type != _enemyHealthType)
                {
                    continue;
                }

                // check if its alive
                if (objects[i].healthHandler.isDead())
                {
                    continue;
                }
                object2d.Set(objects[i].obj.transform.position.x, objects[i].obj.transform.position.z);

                // is in range
                float radius = THREAT_DISTANCE;
                if ((object2d - origin2d).sqrMagnitude < (radius + objects[i].colliderRadius) * (radius + objects[i].colliderRadius))
                {
                    threatValue += getThreatValue(objects[i], (object2d - origin2d).magnitude);
                }
            }
        }

        return threatValue;
    }

    /// <summary>
    /// Picks the enemy with the lowest distance-independent threat inside the radius. The first one
    /// wins ties, and the result is null when none is found.
    /// </summary>
    GameObject findWeakestTarget(float searchDistance)
    {
        GameObject target = null;
        float minThreat = float.MaxValue;
        List<ObjectInfo> objectInfos = getEnemiesInArea(transform.position, searchDistance);
        for (int i = 0; i < objectInfos.Count; i++)
        {
            float threatValue = getThreatValue(objectInfos[i]);
            if (threatValue < minThreat)
            {
                minThreat = threatValue;
                target = objectInfos[i].obj;
            }
        }

        return target;
    }

    bool isObjectInLineOfSight(GameObject obj, float maxDistance)
    {
        Vector3 direction = obj.transform.position - gameObject.transform.position;
        // The cast is kept horizontal so height differences do not send it into the floor or over
        // the target.
        direction.y = 0;

        // check no ally is blocking the las
        RaycastHit hit = new RaycastHit();
        // Returns true only when the first collider hit by the sphere belongs to the target
        // itself; an ally, a wall, or nothing within maxDistance all give false.
        if (Physics.SphereCast(_collider.bounds.center, _sphereCastRadius, direction, out hit,
            maxDistance, _raycastMask))
        {
            return hit.transform.gameObject == obj;
        }

        return false;
    }


    bool isObjectInLineOfSight(GameObject obj)
    {
        return isObjectInLineOfSight(obj, 99999f);
    }

    // ACTIONS
    // RECON
    float evaluateReconAction()
    {
        // A low fallback score that wins only when everything else scores lower and nothing is in
        // attack range.
        if (_isInAttackRange)
        {
            return 0f;
        }

        return 0.1f;
    }

    private float _reconNextTime;
    private Vector3? _reconTargetPosition;
    private const float RECON_MIN_DISTANCE = 5f;
    private const float RECON_MAX_DISTANCE = 15f;

    void reconAction()
    {
        // Reaching within 1.5 units of the waypoint clears it, and a new one is allowed after 0 to
        // 0.5 seconds instead of the usual 3.
        if (_reconTargetPosition != null)
        {
            // reach target. set new
            float distanceSqr = (_reconTargetPosition.Value - transform.position).sqrMagnitude;
            if (distanceSqr <= 1.5f * 1.5f)
            {
                _reconTargetPosition = null;
                _reconNextTime = Time.time + Random.RandomRange(0f, 0.5f);
            }
        }

        if (Time.time >= _reconNextTime)
        {
            _reconNextTime = Time.time + 3f;
            RaycastHit hit = new RaycastHit();

            // check random directions that don't collider
            Vector3 origin = _collider.bounds.center;
            // Up to ten random headings around the current facing, each 5 to 15 units long. The
            // first whose sphere cast hits nothing becomes the waypoint; if all ten are blocked,
            // the previous waypoint (possibly none) is kept.
            for (int i = 0; i < 10; i++)
            {
                Vector3 direction = Quaternion.AngleAxis(UnityEngine.Random.Range(-180f, 180f), Vector3.up) * transform.forward * Random.Range(RECON_MIN_DISTANCE, RECON_MAX_DISTANCE);
                direction.y = 0;
                if (!Physics.SphereCast(origin, _sphereCastRadius, direction, out hit, direction.magnitude, _raycastMask))
                {
                    _reconTargetPosition = transform.position + direction;
                    break;
                }
            }

        }

        if (_reconTargetPosition != null)
        {
            _movementHandler.setTarget(_reconTargetPosition.Value);
        }
    }

    // ATTACK
    private float _attackLosCheckTime;

    /// <summary>
    /// Scores 0 out of range and 1 during a stimpack with more than 1.5 seconds left. Otherwise it
    /// returns overheat times health, for example 0.758 × 0.75 ≈ 0.57.
    /// </summary>
    float evaluteAttackAction()
    {
        if (!_isInAttackRange)
        {
            return 0f;
        }

        // allow attacking while under stimpack
        if (stimpackTimeleft() > 1.5f)
        {
            return 1f;
        }


        return _overheatFactor * _healthFactor;
    }

    void attackAction()
    {
        float range = _shootingHandler.getRange();

        // keep safe distance
        float distance = float.MaxValue;
        // Only enemies within weapon range are considered. Distance stays at float.MaxValue when
        // none exist, so the back-off branch is skipped.
        GameObject target = findNearestTarget(range);
        if (target)
        {
            distance = new Vector2(target.transform.position.x - transform.position.x,
                                   target.transform.position.z - transform.position.z).magnitude;
        }

        // Backs away when an enemy is inside half the range. With range 10 and distance 3, the
        // ghost moves 6 units directly away, ending at about 9.
        if (distance < range * 0.5f)
        {
            Vector3 vecToMe = (transform.position - target.transform.position).normalized;
            float distanceToIncrease = range * 0.9f - distance;
            _movementHandler.setTarget(transform.position + vecToMe * distanceToIncrease);
        }
        else
        {
            _movementHandler.setTarget((GameObject)null);
        }

        // check line of sight to the current target
        GameObject finalTarget = _shootingHandler.getTarget();
        if (finalTarget == null)
        {
            finalTarget = target;
        }
        if (finalTarget != null && Time.time >= _attackLosCheckTime)
        {
            _attackLosCheckTime = Time.time + 0.2f;
            // When line of sight is blocked, the ghost drops its shooting target and walks toward
            // the enemy instead. This test runs at most every 0.2 seconds.
            if (!isObjectInLineOfSight(finalTarget, range))
            {
                _shootingHandler.setTarget(null);
                _movementHandler.setTarget(finalTarget);
            }
        }
    }

    // RETREAT
    float evaluateRetreatAction()
    {
        // don't shoot or retreat while stimpack active
        if (stimpackTimeleft() > 1.5f)
        {
            return 0f;
        }


        // Grows with threat squared and shrinks with health squared. Threat 1 and health 0.5 give
        // 2 × 0.541 × 1 ≈ 1.08, capped to 1.05; threat 0.5 and health 0.8 give about 0.045; full
        // health always gives 0.
        float result = ((_threatValueInArea * _threatValueInArea * 0.5f) / (_healthValue * _healthValue)) 
            * Mathf.Sqrt(1 - Mathf.Sqrt(_healthValue)) * Mathf.Sqrt(_threatValueInArea);

        // The cap of 1.05 sits above attack's maximum of 1 and chase's 0.95 but below the health
        // item cap of 1.1.
        return Mathf.Min(result, 1.05f); // value clamp
    }

    private const float RETREAT_FIND_SAFE_AREA_DISTANCE = 15f;
    private float _retreatAreaCheckTime;
    private Vector3 _retreatSafestPosition;
    void retreatAction()
    {
        if (Time.time >= _retreatAreaCheckTime)
        {
            // Candidate spots are recomputed every 3 seconds; between checks the ghost keeps
            // heading to the last chosen spot.
            _retreatAreaCheckTime = Time.time + 3f;
            _retreatSafestPosition = transform.position;
            // Angles are measured from the direction behind the ghost, so the first candidate lies
            // straight back.
            Vector3 vecToMeFlat = new Vector3(-transform.forward.x, 0f, -transform.forward.z);


            float minDangerValue = float.MaxValue;
            float maxDangerValue = float.MaxValue;
            // Twelve headings, 30 degrees apart. The loop stops early once a scored spot has zero
            // threat.
            for (int yAngle = 0; yAngle < 360 && maxDangerValue > 0; yAngle += 30)
            {
                // Tries 15, 13 and 11 units along each heading, so the farthest usable spot on
                // that heading is preferred.
                for (float distance = 15f; distance >= 11f; distance -= 2f)
                {
                    // get position
                    Vector3 position = transform.position + Quaternion.AngleAxis((float)yAngle, Vector3.up) * vecToMeFlat * distance;

                    // check if inside a terrain
                    RaycastHit hit = new RaycastHit();
                    // Casts down from 20 units above the candidate; the spot is usable only when
                    // the first thing hit is on the terrain layer.
                    if (Physics.SphereCast(position + Vector3.up * 20, 1f, Vector3.down, out hit, 100f, _raycastMask))
                    {
                        if (hit.collider.gameObject.layer == _terrainLayer)
                        {


                            // position is safe. compute danger value
                            maxDangerValue = getThreatValueInArea(position);

                            // is it the safest position ?
                            if (maxDangerValue < minDangerValue)
                            {
                                minDangerValue = maxDangerValue;
                                _retreatSafestPosition = position;
                            }
                            // Only the first usable distance per heading is scored before moving
                            // to the next heading.
                            break;
                        }
                    }
                }
            }
        }

        // If no candidate hit terrain, the target stays at the ghost's position from the moment of
        // the check.
        _movementHandler.setTarget(_retreatSafestPosition);
    }

    // CHASE
    float evaluateChaseAction()
    {
        if (_chaseTarget != null)
        {
            // A target that became inactive or died is dropped, and a new search is forced on this
            // same pass.
            if (!_chaseTarget.activeSelf || _chaseTarget.GetComponent<HealthHandler>().isDead())
            {
                _chaseTarget = null;
                _chaseTargetCheckTime = Time.time;
            }
        }

        if (Time.time >= _chaseTargetCheckTime)
        {
            _chaseTargetCheckTime = Time.time + 3f;

            float distance = _chaseTarget ? ((_chaseTarget.transform.position - transform.position).magnitude) : float.MaxValue;
            // Retargeting happens only when there is no target or the current one is more than 35
            // units away, so a nearer target is kept.
            if (distance > 35f)
            {

                // chase best case a weak target witihin a radius
                _chaseTarget = findWeakestTarget(20f);

                // no target found. chase nearest target
                if (_chaseTarget == null)
                {
                    // The fallback searches with no distance limit, so any living hostile can
                    // become the chase target.
                    _chaseTarget = findNearestTarget();
                }
            }
        }

        if (_chaseTarget == null)
        {
            return 0f;
        }

        // allow chase target even durning stimpack
        if (stimpackTimeleft() > 1.5f)
        {
            return 0.95f;
        }

        // Slightly below attack's score for the same factors, so attack wins once in range. For
        // example, 0.758 × 0.75 × 0.95 ≈ 0.54.
        return _overheatFactor * _healthFactor * 0.95f;
    }

    private const float CHASE_SEARCH_RADIUS = 20f;
    private const float CHASE_MAX_DISTANCE = 35f;
    private float _chaseTargetCheckTime;
    private float _chaseLosCheckTime;
    private GameObject _chaseTarget;
    void chaseAction()
    {
        if (_chaseTarget)
        {
            _movementHandler.setTarget(_chaseTarget);
        }

        // check line of sight
        if (_chaseTarget)
        {
            if (Time.time >= _chaseLosCheckTime)
            {
                // The sight timer advances only while the target is in attack range, so checks
                // resume at once when it enters range.
                if (_shootingHandler.isInAttackRange(_chaseTarget))
                {
                    _chaseLosCheckTime = Time.time + 0.2f;
                    if (isObjectInLineOfSight(_chaseTarget))
                    {
                        _shootingHandler.setTarget(_chaseTarget);
                    }
                }
            }
        }
    }

    // GETHEALTHITEM
    private const float GET_HEALTH_ITEM_MAX_DISTANCE = 15f;
    ItemHealth _nearestHealthItem;
    /// <summary>
    /// Finds the nearest active health item at any distance and returns 0 when there is none.
    /// </summary>
    float evaluateGetHealthItemAction()
    {
        _nearestHealthItem = null;
        float distanceSqr = float.MaxValue;
        for (int i = 0; i < _itemsHealth.Count; i++)
        {
            float safeAreaDistanceSqr = (_itemsHealth[i].transform.position - transform.position).sqrMagnitude;
            if (safeAreaDistanceSqr < distanceSqr)
            {
                distanceSqr = safeAreaDistanceSqr;
                _nearestHealthItem = _itemsHealth[i];
            }
        }

        if (_nearestHealthItem == null)
        {
            return 0f;
        }

        // Distance counts for nothing beyond 15 units, and low health counts more. For example, an
        // item 6 units away at health 0.5 gives 0.6 + 0.75 = 1.35, capped to 1.1.
        float distanceValue = 1f - Mathf.Min(Mathf.Sqrt(distanceSqr) / GET_HEALTH_ITEM_MAX_DISTANCE, 1f);
        float healthValue = 1f - _healthValue * _healthValue;

        return Mathf.Min(distanceValue + healthValue, 1.1f);
    }

    /// <summary>
    /// Uses the item chosen by the latest scoring pass.
    /// </summary>
    void getHealthItemAction()
    {
        _movementHandler.setTarget(_nearestHealthItem.transform.position);
    }

    private const float GET_POWER_UP_ITEM_MAX_DISTANCE = 15f;
    RespawnableItem _targetPowerUpItem;
    float evaluateGetPowerUpItemAction()
    {
        _targetPowerUpItem = null;
        float distanceSqr = float.MaxValue;
        for (int i = 0; i < _itemsPowerUps.Count; i++)
        {
            float safeAreaDistanceSqr = (_itemsPowerUps[i].transform.position - transform.position).sqrMagnitude;
            // Any damage item replaces the current pick regardless of distance, and the last one
            // in the list wins. Other items must then be closer than that damage item to replace
            // it.
            if (safeAreaDistanceSqr < distanceSqr || _itemsPowerUps[i].GetComponent<ItemDamage>())
            {
                distanceSqr = safeAreaDistanceSqr;
                _targetPowerUpItem = _itemsPowerUps[i];
            }
        }

        if (_targetPowerUpItem == null)
        {
            return 0f;
        }

        float distanceValue = 0f;
        bool isItemDamage = _targetPowerUpItem.GetComponent<ItemDamage>() != null;
        // Damage items add no distance term. Other items earn up to 1 within 15 units and lose
        // 1/60 per unit beyond that; at 30 units the term is -0.25.
        if (!isItemDamage)
        {
            float distance = Mathf.Sqrt(distanceSqr);
            if (distance <= GET_POWER_UP_ITEM_MAX_DISTANCE)
            {
                distanceValue = 1 - (distance / GET_POWER_UP_ITEM_MAX_DISTANCE);
            }
            else
            {
                distanceValue = -((distance - GET_POWER_UP_ITEM_MAX_DISTANCE) / 60f);
            }
        }
        // Unlike the health item score, this rises with own health: 0.5 gives 0.75, full health
        // gives 1, and 0 gives 0.
        float healthValue = 1f - (1f - _healthValue) * (1f - _healthValue);
        return Mathf.Clamp(distanceValue + healthValue, 0f, 1.15f);
    }

    void getPowerUpItemAction()
    {
        _movementHandler.setTarget(_targetPowerUpItem.transform.position);
    }

    // REVIVEPLAYER
    private const float REVIVE_PLAYER_CIRCLE_RADIUS = 4f;
    GameObject _playerToRevive;
    float evaluateRevivePlayerAction()
    {
        _playerToRevive = null;
        float distanceSqr = float.MaxValue;
        // Picks the nearest dead player from the registered list.
        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i].isDead())
            {
                float safeAreaDistanceSqr = (_players[i].transform.position - transform.position).sqrMagnitude;
                if (safeAreaDistanceSqr < distanceSqr)
                {
                    distanceSqr = safeAreaDistanceSqr;
                    _playerToRevive = _players[i].gameObject;
                }
            }
        }

        if (_playerToRevive == null)
        {
            return 0f;
        }

        float closeRadius = REVIVE_PLAYER_CIRCLE_RADIUS * 0.8f;
        // Returns 0 once within 3.2 units, so the ghost stops seeking a revive it is already close
        // to.
        if (distanceSqr < closeRadius * closeRadius)
        {
            return 0f;
        }

        // Health 0.5 gives 1 - 0.125 = 0.875. Adding revive progress cubed, for example a
        // half-filled bar at 0.125, gives 1.0.
        float healthValue = 1f - (1f - _healthValue) * (1f - _healthValue) * (1f - _healthValue);

        // override bad health value if stimpack is active
        if (stimpackTimeleft() > 1.5f)
        {
            healthValue = 1f;
        }

        RevivePlayerHandler revivePlayerHandler = _playerToRevive.GetComponentInChildren<RevivePlayerHandler>();
        // Revive progress is taken from the fill amount of the progress bar found on the dead
        // player, capped at 1.
        float revivePercentage = Mathf.Min(revivePlayerHandler.progressFill.fillAmount, 1f);
        float revivePlayerValue = revivePercentage * revivePercentage * revivePercentage;

        return Mathf.Min(healthValue + revivePlayerValue, 1.1f);
    }

    void revivePlayerAction()
    {
        float distanceSqr = (_playerToRevive.transform.position - transform.position).sqrMagnitude;
        float stayRadius = REVIVE_PLAYER_CIRCLE_RADIUS * 0.4f;
        // Pushing scoring 5 seconds ahead keeps this action running for that long, because the
        // executor keeps repeating the last winner. Inside 1.6 units, scoring resumes on the next
        // refresh.
        if (distanceSqr < stayRadius * stayRadius)
        {
            // is close, stay here until player revive
            _evaluateActionsTime = Time.time;
        }
        else
        {
            // is not close enough, re-evaluate later
            _evaluateActionsTime = Time.time + 5f;
        }

        _movementHandler.setTarget(_playerToRevive);
    }

    // HELPPLAYER
    private const float HELP_PLAYER_CIRCLE_RADIUS_MIN = 4f;
    private const float HELP_PLAYER_CIRCLE_RADIUS_MAX = 10f;
    PlayerHealthHandler _playerNeedingHelp;
    float evaluateHelpPlayerAction()
    {
        _playerNeedingHelp = null;
        float minHealthValue = float.MaxValue;
        for (int i = 0; i < _players.Count; i++)
        {
            // Skips this ghost and dead players, then keeps the living player with the lowest
            // health fraction.
            if (_players[i].gameObject == gameObject)
            {
                continue;
            }

            if (!_players[i].isDead())
            {
                float healthPercentage = _players[i].getHealthPercentage();
                if (healthPercentage < minHealthValue)
                {
                    minHealthValue = healthPercentage;
                    _playerNeedingHelp = _players[i];
                }
            }
        }

        if (_playerNeedingHelp == null)
        {
            return 0f;
        }

        float distanceSqr = (_playerNeedingHelp.transform.position - transform.position).sqrMagnitude;
        // A player already within 10 units needs no approach, so the action scores 0.
        if (distanceSqr <= HELP_PLAYER_CIRCLE_RADIUS_MAX * HELP_PLAYER_CIRCLE_RADIUS_MAX)
        {
            return 0f;
        }

        // The weakest player's health is cubed. For example, 0.5 gives 0.875; with a health factor
        // of 0.75 and threat 0.8 around that player, the score is 0.75 × 0.875 × 0.8 × 1.15 ≈
        // 0.60.
        float healthValue = 1f - minHealthValue * minHealthValue * minHealthValue;
        
        // ignore my own health if stimpack is active
        float myHealthValue = stimpackTimeleft() > 1.5f ? 1f : _healthFactor;
        float threatValue = Mathf.Min(getThreatValueInArea(_playerNeedingHelp.transform.position), 1f);

        return myHealthValue * healthValue * threatValue * 1.15f;
    }

    void helpPlayerAction()
    {
        float distanceSqr = (_playerNeedingHelp.transform.position - transform.position).sqrMagnitude;
        // Within 4 units, scoring resumes on the next refresh; farther away, this action stays
        // locked in for 5 seconds.
        if (distanceSqr < HELP_PLAYER_CIRCLE_RADIUS_MIN * HELP_PLAYER_CIRCLE_RADIUS_MIN)
        {
            // is close, re-evaluate now
            _evaluateActionsTime = Time.time;
        }
        else
        {
            // is not close enough, re-evaluate later
            _evaluateActionsTime = Time.time + 5f;
        }

        _movementHandler.setTarget(_playerNeedingHelp.gameObject);
    }

    // REPAIR
    private const float REPAIR_SEARCH_DISTANCE = 17.5f;
    private const float REPAIR_CIRCLE_RADIUS = 5f;
    GameObject _turretToRepair;
    float evaluateRepairTurretAction()
    {
        _turretToRepair = null;
        float distanceSqr = float.MaxValue;
        Vector2 origin2d = new Vector2(transform.position.x, transform.position.z);
        Vector2 object2d = new Vector2();
        List<ObjectInfo> objects = LevelInfo.Instance.getObjects();
        for (int i = 0; i < objects.Count; i++)
        {
            // check if is active
            if (!objects[i].obj.activeSelf)
            {
                continue;
            }

            if (objects[i].healthHandler)
            {
                // check if its dead
                if (!objects[i].healthHandler.isDead())
                {
                    continue;
                }

                // check if its a player turret
                if (!objects[i].obj.GetComponent<HordeTurretHandler>())
                {
                    continue;
                }

                object2d.Set(objects[i].obj.transform.position.x, objects[i].obj.transform.position.z);
                float safeAreaDistanceSqr = (object2d - origin2d).sqrMagnitude;
                // The search uses flat distance and only looks 17.5 units around the ghost.
                if (safeAreaDistanceSqr <= REPAIR_SEARCH_DISTANCE * REPAIR_SEARCH_DISTANCE)
                {
                    if (safeAreaDistanceSqr < distanceSqr)
                    {
                        distanceSqr = safeAreaDistanceSqr;
                        _turretToRepair = objects[i].obj;
                    }
                }

            }
        }

        if (_turretToRepair == null)
        {
            return 0f;
        }

        float closeRadius = REPAIR_CIRCLE_RADIUS * 0.9f;
        // Returns 0 within 4.5 units; at that point the ghost is close enough and leaves the
        // decision to other actions.
        if (distanceSqr < closeRadius * closeRadius)
        {
            return 0f;
        }


        float threatValue = 1f - Mathf.Min(getThreatValueInArea(_turretToRepair.transform.position), 1f);

        // ignore health if stimpack is active
        float healthValue = stimpackTimeleft() > 1.5f ? 1f : _healthFactor;

        // Blends health with safety at the turret: a health factor of 0.6 and turret-area threat
        // 0.5 give 0.6 + 0.5 × 0.4 = 0.8.
        return Mathf.Clamp(healthValue + ( threatValue * (1f - healthValue)), 0f, 1f);
    }

    void repairTurretAction()
    {
        float distanceSqr = (_turretToRepair.transform.position - transform.position).sqrMagnitude;
        float stayRadius = REPAIR_CIRCLE_RADIUS * 0.5f;
        // Scoring is reopened immediately once the ghost is within 2.5 units or the turret is no
        // longer dead.
        if (distanceSqr < stayRadius * stayRadius || !_turretToRepair.GetComponent<HealthHandler>().isDead())
        {
            // is close or already repaired, re-evaluate now
            _evaluateActionsTime = Time.time;
        }
        else
        {
            // is not close enough, re-evaluate later
            _evaluateActionsTime = Time.time + 5f;
        }

        _movementHandler.setTarget(_turretToRepair);
    }

    // DEFEND
    private const float DEFEND_OBJECTIVE_RADIUS_MIN = 5f;
    private const float DEFEND_OBJECTIVE_RADIUS_MAX = 15f;
    float evaluateDefendObjectiveAction()
    {
        // The objective is the coop event controller's generator.
        GameObject objective = CoopEventController.Instance.generator;
        float distanceSqr = (objective.transform.position - transform.position).sqrMagnitude;
        // Scores 0 while the ghost is already within 15 units, and also when no threat surrounds
        // the objective.
        if (distanceSqr <= DEFEND_OBJECTIVE_RADIUS_MAX * DEFEND_OBJECTIVE_RADIUS_MAX)
        {
            return 0f;
        }

        float threatValue = getThreatValueInArea(objective.transform.position);
        if (threatValue == 0)
        {
            return 0f;
        }

        threatValue = threatValue * threatValue;

        float hpRatio = objective.GetComponent<HealthHandler>().getHealthPercentage();
        // Objective health is turned into (1.15 - hp) to the fifth power. Health 0.5 gives 0.65^5
        // ≈ 0.116; with threat 2 (squared to 4) the score is 0.116 + 0.464 ≈ 0.58. At health 0.15
        // the base is 1, so any threat hits the 1.2 cap.
        float hpValue = 1f - (hpRatio - 0.15f);
        hpValue = hpValue * hpValue * hpValue * hpValue * hpValue;

        return Mathf.Min(hpValue + (hpValue * threatValue), 1.2f);
    }

    void defendObjectiveAction()
    {
        GameObject objective = CoopEventController.Instance.generator;
        float distanceSqr = (objective.transform.position - transform.position).sqrMagnitude;
        // Inside 5 units, scoring resumes on the next refresh; otherwise the ghost keeps heading
        // to the objective for 5 seconds.
        if (distanceSqr <= DEFEND_OBJECTIVE_RADIUS_MIN * DEFEND_OBJECTIVE_RADIUS_MIN)
        {
            // is close, re-evaluate now
            _evaluateActionsTime = Time.time;
        }
        else
        {
            // is not close enough, re-evaluate later
            _evaluateActionsTime = Time.time + 5f;
        }

        _movementHandler.setTarget(objective);
    }
}
