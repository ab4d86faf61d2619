/*
 * Adds a continuous beam to a turret. While the base class reports firing, the beam effect and its
 * sounds are switched on, and at most every 0.1 seconds a horizontal sphere cast finds where the
 * beam should end. Every frame, that length is passed to the particle material as
 * _clippingDistance, with the turret position as _origin, so the shader can clip the effect there.
 */
using UnityEngine;

public class EnergyTurretShootingHandler : TurretShootingHandler
{
    public GameObject shootingEffect;
    public ParticleSystem particleSystem;

    [Space(4)]
    [Header("Energy Turret Specific Sounds")]
    public SoundIds EnergyTurretShot;
    public AudioSource LoopedEnergySoundAudioSourceRef;

    /// <summary>
    /// Per-renderer material instance taken from renderer.material, so the shader values set here
    /// affect this turret only.
    /// </summary>
    Material _shootingEffectMaterial;
    private float _particleMaxDistance;
    private float _particleClipDistance;
    private float _checkHitTime;
    private int _raycastMask;
    private bool _energyTurretShotSoundIsPlaying = false;

    protected override void Awake()
    {
        base.Awake();

        ParticleSystemRenderer renderer = particleSystem.GetComponent<ParticleSystemRenderer>();
        _shootingEffectMaterial = renderer.material;

        // Starts from Player, RobotFriend, Ignore Raycast and layer 4, then flips every bit, so
        // the cast hits every layer except those.
        _raycastMask = 1 << LayerMask.NameToLayer("Player");
        _raycastMask |= 1 << LayerMask.NameToLayer("RobotFriend");
        _raycastMask |= 1 << LayerMask.NameToLayer("Ignore Raycast");
        _raycastMask |= 1 << 4;
        _raycastMask ^= -1;
    }

    protected override void Start()
    {
        base.Start();

        _particleMaxDistance = getRange();
        _particleClipDistance = _particleMaxDistance;
    }

    protected override void Update()
    {
        base.Update();

        if (shootingEffect)
        {
            if (isFiring())
            {
                ActivateEnergyTurretSound();

                shootingEffect.SetActive(true);

                if (Time.time >= _checkHitTime)
                {
                    _checkHitTime = Time.time + 0.1f;

                    Vector3 direction = rotatedTransform.transform.forward;

                    direction.y = 0;

                    RaycastHit hit;
                    // Cast from one unit above the turret with radius 0.5, along the flattened aim
                    // direction, up to the turret range.
                    if (Physics.SphereCast(transform.position + Vector3.up, 0.5f, direction, out hit, _particleMaxDistance, _raycastMask))
                    {
                        // Measured from the first bullet spawn to the centre of the hit collider
                        // and capped at the range. Health objects add 1.25 so the beam reaches
                        // into them: a hit 4 units away gives 5.25.
                        _particleClipDistance = Mathf.Min((bulletSpawns[0].transform.position - hit.collider.bounds.center).magnitude, _particleMaxDistance);

                        if (hit.collider.gameObject.GetComponent<HealthHandler>())
                        {
                            _particleClipDistance += 1.25f;
                        }
                    }
                    else
                    {
                        _particleClipDistance = _particleMaxDistance;
                    }
                }
            }
            else
            {
                shootingEffect.SetActive(false);
                DeactivateEnergyTurretSound();
            }
        }

        _shootingEffectMaterial.SetVector("_origin", transform.position);
        _shootingEffectMaterial.SetFloat("_clippingDistance", _particleClipDistance);
    }

    private void ActivateEnergyTurretSound()
    {
        // The flag makes the one-shot sound play once per firing run; DeactivateEnergyTurretSound
        // clears it when firing stops.
        if (!_energyTurretShotSoundIsPlaying)
        {
            AudioManager.Instance.playSoundAttenuated(EnergyTurretShot, transform, 0.0f);

            _energyTurretShotSoundIsPlaying = true;

            if (LoopedEnergySoundAudioSourceRef != null)
            {
                LoopedEnergySoundAudioSourceRef.Play();
            }
        }
    }

    private void DeactivateEnergyTurretSound()
    {
        if (_energyTurretShotSoundIsPlaying)
        {
            _energyTurretShotSoundIsPlaying = false;

            if (LoopedEnergySoundAudioSourceRef != null)
            {
                LoopedEnergySoundAudioSourceRef.Stop();
            }
        }
    }
}
