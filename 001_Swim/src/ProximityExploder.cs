/*
 * A SelfExploder variant that arms itself after touching an object on layer 8. Once armed, it
 * detonates when a target of detectionType comes within detectionRange. Arming waits in a
 * coroutine, then sets onGround and moves the object to layer 2; reset undoes both. Until it is
 * armed, each frame raycasts downward and turns off its collider if the ray hits layer 12.
 * Collision-driven explosion and the timer start only take effect after arming.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProximityExploder : SelfExploder
{
    public float detectionRange;
    public HealthType detectionType;
    public LineRenderer detectionLineRenderer;

    private float _detectionLineRadius;
    private bool onGround = false;
    private RaycastHit[] hits;
    private int _layerBeforeArming;

    protected override void Start()
    {
        base.Start();
        _layerBeforeArming = gameObject.layer;
        if (detectionLineRenderer)
        {
            detectionLineRenderer.enabled = false;
            detectionLineRenderer.positionCount = 37;
        }
    }

    protected override void Update()
    {
        GameObject tempStore = null;
        if (onGround)
        {
            tempStore = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, false, detectionType, detectionRange);
        }

        // Finding the owner as the closest target does not trigger detonation.
        if (tempStore != null && tempStore != _owner)
        {
            explode();
        }

        base.Update();

        if (_isActive && detectionLineRenderer)
        {
            if (_detectionLineRadius < detectionRange)
            {
                // The ring grows by detectionRange every 0.5 s: with range 4 and 0.1 s frames it
                // adds 0.8 per frame and is full after five frames.
                _detectionLineRadius += detectionRange * Time.deltaTime * (1f / 0.5f);
                _detectionLineRadius = Mathf.Min(_detectionLineRadius, detectionRange);
            }
            detectionLineRenderer.enabled = true;
            float pct = (Time.time - _lifeStart) / lifeTime;
            Vector3[] points = Utils.getCirclePoints(_movementHandler && _movementHandler.movementVector != null ? _movementHandler.movementVector.Value : transform.position, _detectionLineRadius, 36);
            for (int i = 1; drawLifeWarning && i < points.Length; i++)
            {
                // Wobble amplitude and speed rise with the elapsed share of lifeTime, so the ring
                // shakes harder as the timer runs out.
                points[i].y += Mathf.Sin(Time.time * 10f * (pct) + i * 3 * (pct)) * 0.3f * (pct);
            }
            // The first point skips the wobble, so it is set to the last point to close the ring.
            points[0] = points[points.Length - 1];
            detectionLineRenderer.SetPositions(points);
        }

        if (!onGround)
        {
            hits = Physics.RaycastAll(transform.position, Vector3.down, 10f);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.gameObject.layer == 12)
                {
                    GetComponent<Collider>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the base handler entirely, so SelfExploder's Player-tag check, collision sound and
    /// ticking start don't run here.
    /// </summary>
    protected override void OnCollisionEnter(Collision collision)
    {
        //Check if player has collided
        if (collision.gameObject.layer == 8)
        {
            StartCoroutine(ArmProximity());
        }

        if (explodeOnCollision && onGround)
        {
            explode();
        }
        if (triggerOnCollision && !_isActive && onGround)
        {
            _isActive = true;
            _lifeStart = Time.time;
        }
    }

    public override void reset()
    {
        base.reset();
        onGround = false;
        gameObject.layer = _layerBeforeArming;
    }

    private IEnumerator ArmProximity()
    {
        yield return CoroutineUtils.General.WaitFor1000Ms;

        onGround = true;
        gameObject.layer = 2;
    }
}
