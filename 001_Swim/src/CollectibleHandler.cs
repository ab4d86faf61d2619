/*
 * A pickup that spins in place and, after a one-second delay, homes in on the first player within
 * ATTRACT_DISTANCE on the ground plane, or on the player robot when that robot skill is unlocked
 * and equipped. Once close enough it is collected: the currency is recorded, a sound and a
 * floating text are shown, and the object is disabled or destroyed. Every enabled instance sits in
 * a static list, added in OnEnable and removed in OnDisable, which the static lookups search.
 * reset sets the delay again so the object can be reused.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviRel2;
using UnityEngine.UI;

public class CollectibleHandler : MonoBehaviour, IResetable
{
    public SoundIds pickupSoundId = SoundIds.SOUND_NONE;
    public int currencyAmount = 1;
    public CoinsSources coinSource;
    public GameCurrency currencyType;
    private const float MOVE_SPEED = 10f;
    /// <summary>
    /// Shared by all collectibles. It is used both for attraction checks and by
    /// CollectCollectiblesCloseToObject.
    /// </summary>
    public static float ATTRACT_DISTANCE = 3f;

    private float _collectDistance;
    protected Collider _attractedCollider = null;
    private float _activeAttractTime;

    [HideInInspector]
    public bool DestroyInstedOfDisabling = false;

    private static List<CollectibleHandler> collectibles = new List<CollectibleHandler>();

    private PioneerSkills skills;

    private bool _isRobotSkillUnlockedAndEquipped;

    protected virtual void Start()
    {
        _activeAttractTime = Time.time + 1f;
        transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);

        // Collect distance is the capsule radius scaled by the x scale, plus 1. A radius of 0.5
        // and scale of 2 give 2 units.
        _collectDistance = GetComponent<CapsuleCollider>().radius * transform.localScale.x + 1f;

        skills = GameData.Instance.getSkills();
        _isRobotSkillUnlockedAndEquipped = skills.RobotSkillStandard.IsUnlockedAndClassEquipped();
    }

    protected virtual void Update()
    {
        transform.Rotate(0f, Time.deltaTime * 180f, 0f);

        // Players are tried in order and the first in range wins. Once set, the target is kept
        // until reset.
        if (_attractedCollider == null && Time.time > _activeAttractTime)
        {
            List<GameObject> players = LevelController.Instance.getPlayers();
            for (int i = 0; i < players.Count && _attractedCollider == null; i++)
            {
                _attractedCollider = getAttractedCollider(players[i]);
            }

            if(_attractedCollider == null && _isRobotSkillUnlockedAndEquipped && LevelController.Instance.PlayerRobot != null)
            {
                _attractedCollider = getAttractedCollider(LevelController.Instance.PlayerRobot);
            }
        }

        if (_attractedCollider)
        {
            // Moves at 10 units per second toward the collider's bounds centre, but the collect
            // test measures to the collider's transform position.
            transform.position += (_attractedCollider.bounds.center - transform.position).normalized * Time.deltaTime * MOVE_SPEED;
            if ((transform.position - _attractedCollider.transform.position).sqrMagnitude < _collectDistance * _collectDistance)
            {
                collect();
            }
        }
    }

    protected virtual void collect()
    {
        GameData.Instance.recordCollectible(currencyType, currencyAmount, coinSource);
        if (pickupSoundId != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSound(pickupSoundId);
        }

        string LocString = "COINS_DROP";
        Color LocColor = new Color(1f, 0.93f, 0f);

        // Gems use their own label and green text; any other currency uses the coins label in
        // yellow.
        if (currencyType == GameCurrency.GEMS)
        {
            LocString = "GEMS";
            LocColor = new Color(0.08f, 0.82f, 0.18f);
        }
        

        GameObject floater = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_CANVAS_FLOATER_TEXT);
        floater.transform.position = transform.position + Vector3.up;

        TextFloatFade fade = floater.GetComponent<TextFloatFade>();
        fade.Animate();

        fade.text.text = Localizer.Instance.getLocalizedText(LocString) + " +" + this.currencyAmount;
        fade.text.color = LocColor;

        // Both paths run OnDisable, which removes this instance from the static list.
        if (!DestroyInstedOfDisabling)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void SetAttractedCollider(Collider targetCollider)
    {
        _attractedCollider = targetCollider;
    }

    /// <summary>
    /// A cheap square check on x and z comes first, then the exact circle test with height ignored.
    /// Returns null if the object has no Collider or is out of range.
    /// </summary>
    private Collider getAttractedCollider(GameObject potentialAttractor)
    {
        Collider c = potentialAttractor.GetComponent<Collider>();
        if (c != null)
        {
            Vector3 a = transform.position;
            Vector3 b = c.transform.position;
            bool inRange = b.x < a.x + ATTRACT_DISTANCE && b.z < a.z + ATTRACT_DISTANCE && b.x > a.x - ATTRACT_DISTANCE && b.z > a.z - ATTRACT_DISTANCE;
            if (inRange)
            {
                a.y = 0;
                b.y = 0;
                float sqrDistance = (a - b).sqrMagnitude;
                if (sqrDistance < ATTRACT_DISTANCE * ATTRACT_DISTANCE)
                {
                    return c;
                }
            }
        }
        return null;
    }

    public bool IsCurrentlyAttracted()
    {
        return _attractedCollider != null;
    }

    public static List<CollectibleHandler> getCollectibles()
    {
        return collectibles;
    }

    /// <summary>
    /// Nearest enabled collectible strictly within maxDistance, measured in full 3D, or null if
    /// none is.
    /// </summary>
    public static CollectibleHandler GetCollectibleCloseToLocation(Vector3 position, float maxDistance)
    {
        float smallestSqrDistance = float.MaxValue;
        CollectibleHandler closestCollectible = null;

        for (int i = 0; i < collectibles.Count; ++i)
        {
            float sqrDistance = (position - collectibles[i].transform.position).sqrMagnitude;
            if (sqrDistance < smallestSqrDistance && sqrDistance < maxDistance * maxDistance)
            {
                smallestSqrDistance = sqrDistance;
                closestCollectible = collectibles[i];
            }
        }

        return closestCollectible;
    }

    /// <summary>
    /// Pulls every unattracted collectible within ATTRACT_DISTANCE on the ground plane toward
    /// targetObject at once, bypassing the start delay. Returns true if at least one was pulled.
    /// </summary>
    public static bool CollectCollectiblesCloseToObject(GameObject targetObject)
    {
        bool success = false;
        for (int i = 0; i < collectibles.Count; ++i)
        {
            if (!collectibles[i].IsCurrentlyAttracted())
            {
                Vector3 a = collectibles[i].transform.position;
                Vector3 b = targetObject.transform.position;
                a.y = 0;
                b.y = 0;
                float sqrDistance = (a - b).sqrMagnitude;
                if (sqrDistance < ATTRACT_DISTANCE * ATTRACT_DISTANCE)
                {
                    collectibles[i].SetAttractedCollider(targetObject.GetComponent<Collider>());
                    success = true;
                }


            }
        }

        return success;
    }

    void OnEnable()
    {
        collectibles.Add(this);
    }

    void OnDisable()
    {
        collectibles.Remove(this);
    }

    public void reset()
    {
        _attractedCollider = null;
        _activeAttractTime = Time.time + 1f;
        transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);
    }
}
