/*
 * Positions and animates a UI arrow pointing at the active objective. The arrow bobs and fades as
 * the player comes within 12 units, and it rises periodically when a reminder is requested.
 * LateUpdate recomputes the horizontal distance to the target each frame, then orients the arrow
 * and handles reminder timing. It also advances the rise animation, which showDirection blends
 * into the arrow height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveArrow : MonoBehaviour {
    public RectTransform objectiveArrow;

    protected Transform _activeObjectiveTransform;
    protected float _indicatorTime;
    protected float _addPosY;
    protected Image _arrowImage;
    protected Color _targetColor;

    public const float MaximumDistanceFromObjective = 20f;

    [HideInInspector]
    public bool ShouldRemind = false;
    private float timeToRemind = 0;
    private const float remindInterval = Mathf.PI/2f;
    private float remindLerped = 0;
    private bool arise;
    private float ariseVal;
    private bool forceAnimation = false;

    private float targetRemindingLevel = 1;
    private float currentRemindingLevel = 1;

    public float DistanceFromObjective {
        get;
        private set;
    }

    public Transform getTargetObjective()
    {
        return _activeObjectiveTransform;
    }

    public void setTargetObjective(Transform target)
    {
        _activeObjectiveTransform = target;
        CalculateDistanceFromObjective();
        showDirection();
    }

    void Awake()
    {
        _arrowImage = objectiveArrow.GetComponent<Image>();
        DistanceFromObjective = float.PositiveInfinity;
    }

    void Remind()
    {
        GetComponent<ParticleSystem>().Play();
        arise = true;
        ariseVal = 0;
    }

    protected virtual void LateUpdate() {
        // Reset every frame, so with no target the distance reads as infinity rather than a stale
        // value.
        DistanceFromObjective = float.PositiveInfinity;
        if (_activeObjectiveTransform) {
            CalculateDistanceFromObjective();
            showDirection();
            tryRemind();
        }
        // The reminder rise counts ariseVal up by frame time for about one second, then resets it
        // to 0. remindLerped follows it by 10 percent per frame to smooth the jump.
        if(arise && ariseVal < 1)
        {
            ariseVal += Time.deltaTime;
        }
        else
        {
            arise = false;
            ariseVal = 0;
        }
        remindLerped = Mathf.Lerp(remindLerped, ariseVal, 0.1f);
    }

    void CalculateDistanceFromObjective()
    {
        Vector3 offset = _activeObjectiveTransform.position - transform.position;
        offset.y = 0f;
        // The vertical component is zeroed, so height differences do not count toward the
        // distance.
        DistanceFromObjective = offset.magnitude;
    }

    void tryRemind()
    {
        if (ShouldRemind)
        {
            timeToRemind -= Time.deltaTime;
            // While ShouldRemind holds, a reminder fires every pi/2 seconds, about 1.57 seconds.
            // When it is off, the timer is held full, so the first reminder comes one interval
            // after it turns on.
            if(timeToRemind < 0)
            {
                timeToRemind = remindInterval;
                Remind();
            }
        } else
        {
            timeToRemind = remindInterval;
        }
    }

    void showDirection() {
        float posY = .5f;
        float distance = DistanceFromObjective;
        if (distance > 0) {
            transform.rotation = Quaternion.LookRotation(_activeObjectiveTransform.position - transform.position);
            transform.rotation = Quaternion.Euler(90, objectiveArrow.transform.eulerAngles.y, 0);
            if (distance < 12 || forceAnimation) {
                // Within 12 units the arrow is lifted by a sine of the remaining distance: at 8
                // units sin(pi/2) adds 1.25, while at 12 and at 4 units it adds nothing.
                posY += Mathf.Sin((12 - distance) * Mathf.PI / 8) * 1.25f;

                // Records when the target came into range, so the bobbing phase starts from zero.
                if (_indicatorTime == 0f) {
                    _indicatorTime = Time.time;
                }
            } else {
                _indicatorTime = 0f;
            }


            float animatedVal = Mathf.Sin((Time.time - _indicatorTime) * Mathf.PI);
            // Maps the sine from the range -1..1 to an alpha of 0.5..1.
            float alpha = 0.5f + (animatedVal + 1f)*0.5f*0.5f;
            _arrowImage.color = new Color(_targetColor.r, _targetColor.g, _targetColor.b, alpha);
            _addPosY = animatedVal * 0.33f;
            // As a reminder rises, the bob offset is pulled toward a lift of 1.7.
            _addPosY = Mathf.Lerp(_addPosY, 1.7f, remindLerped);
            posY += _addPosY;
            objectiveArrow.anchoredPosition3D = new Vector3(0, posY, 0);
        }
    }

    public void SetColor(Color color) {
        _targetColor = color;
        // The image is fetched here as well because SetColor can run before Awake. showDirection
        // later keeps only this color's RGB and replaces the alpha.
        if (!_arrowImage) {
            _arrowImage = objectiveArrow.GetComponent<Image>();
        }
        _arrowImage.color = color;
    }
}
