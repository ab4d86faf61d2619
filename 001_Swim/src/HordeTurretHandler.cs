/*
 * Runs a horde turret's destroy-and-repair cycle. When its health handler reports death, the
 * turret stops shooting and aiming, hides its health bar, emits destroyed particles and opens a
 * shrunken repair circle with a progress bar. While the turret is destroyed and the circle is
 * activated, the bar fills over healTime seconds; when it is full, the turret gets full health and
 * returns to normal. Passive skills of the spawning player can raise its health multiplier and
 * shorten healTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class HordeTurretHandler : MonoBehaviour
{
    public GameObject destroyedParticlesParent;
    public GameObject progressBase;
    public Image progressFill;
    [Header("Names")]
    public string DisplayText;
    public string ProgressText;
    
    private HealthHandler _healthHandler;
    private Image _turretHealthbar;

    private ObjectiveCircle _objectiveCircle;

    private IngameTextHandler textHandler;

    private ParticleSystem[] particles;

    private bool _destroyed;
    /// <summary>
    /// Sum of the technician skill fractions; healTime is timeToHeal times one minus this value.
    /// </summary>
    private float timeToHealPassiveSkillMultiplier;

    private float healTime;
    public float timeToHeal = 10;
    public float repairRadius = 4;

    private void Awake()
    {
        healTime = timeToHeal;
        LevelController.Instance.PlayerSpawnCallback += ApplyPassiveSkills;
    }

    private void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();
        _turretHealthbar = _healthHandler.healthbar;
        
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();

        SetActiveProgressBar(false);
        SetCircleActive(false);
        
        textHandler = GetComponent<IngameTextHandler>();
        textHandler.textBase.gameObject.SetActive(false);
        _healthHandler.addOnDeathCallback (onDeath);

        particles = destroyedParticlesParent.GetComponentsInChildren<ParticleSystem>();
        _destroyed = false;
    }

    private void ApplyPassiveSkills(PlayerController inPlayer)
    {
        PioneerSkills pioneerSkills = GameData.Instance.getSkills();
        PlayerSkillsData skillsData = inPlayer.GetComponent<PlayerSkillsData>();
        
        if (skillsData.HaveSkill(pioneerSkills.PassiveFortified.Id))
        {
            float customHealthMultiplier = _healthHandler.GetCustomHealthMultiplier();
            // Skill values are percentages: a value of 25 adds 0.25 to the current custom health
            // multiplier.
            customHealthMultiplier += (float) skillsData.getSkillValue(pioneerSkills.PassiveFortified.Id) / 100;
            _healthHandler.SetCustomHealthMultiplier(customHealthMultiplier);
        }
        
        if (skillsData.HaveSkill(pioneerSkills.PassiveTechnician.Id))
        {
            // Example: with timeToHeal 10 and a skill value of 20, the multiplier becomes 0.2 and
            // healTime becomes 10 × 0.8 = 8 seconds.
            timeToHealPassiveSkillMultiplier += (float) skillsData.getSkillValue(pioneerSkills.PassiveTechnician.Id) / 100;
            healTime = timeToHeal * (1 - timeToHealPassiveSkillMultiplier);
        }
    }
    
    private void SetCircleActive (bool activateCircle)
    {
        _objectiveCircle.gameObject.SetActive(activateCircle);
    }
    
    private void Update()
    {
        // Repair logic only runs while destroyed; an intact turret does nothing here.
        if (_destroyed)
        {
            checkState();
        }
    }

    private void checkState()
    {
        if (_objectiveCircle.isActivated())
        {
            textHandler.showText(Localizer.text(ProgressText));
            healTurret(Time.deltaTime / healTime);
        }
        else
        {
            textHandler.showText(Localizer.text(DisplayText));
        }
    }

    private void healTurret(float healAmount)
    {
        // Each frame adds Time.deltaTime / healTime, so with healTime 8 the bar goes from 0 to 1
        // in about 8 seconds of activated-circle time. Progress is kept when the circle
        // deactivates.
        if (progressFill.fillAmount < 1)
        {
            progressFill.fillAmount += Time.deltaTime / healTime;
        }
        else
        {
            // Restores full health and the health bar reference that was cleared while destroyed,
            // then re-enables shooting and aiming and hides the repair UI.
            _healthHandler.setHealth(_healthHandler.getMaxHealth());
            _healthHandler.healthbar = _turretHealthbar;
            setDestroyState(false);
            _objectiveCircle.Shrink();
            SetActiveProgressBar(false);
            textHandler.textBase.gameObject.SetActive(false);
            _turretHealthbar.transform.parent.gameObject.SetActive (true);
        }
    }

    private void SetParticlesActive(bool isActive)
    {
        foreach (ParticleSystem particle in particles)
        {
            // Play is called in both cases and only emission is toggled, so turning emission off
            // stops new particles while existing ones finish.
            particle.Play();
            ParticleSystem.EmissionModule emission = particle.emission;
            emission.enabled = isActive;
        }
    }
    
    private void setDestroyState (bool destroyed)
    {
        SetParticlesActive(destroyed);
        GetComponent<TurretShootingHandler>().enabled = !destroyed;
        GetComponent<TurretAI>().enabled = !destroyed;
        // While destroyed, the health handler holds no health bar; the original reference stays in
        // _turretHealthbar so it can be restored.
        _healthHandler.healthbar = destroyed ? null : _turretHealthbar;
        _healthHandler.addOnDeathCallback (onDeath);
        _destroyed = destroyed;
    }

    private void onDeath()
    {
        setDestroyState (true);
        // Repair progress restarts from zero on every death.
        progressFill.fillAmount = 0;
        _turretHealthbar.transform.parent.gameObject.SetActive (false);
        SetActiveProgressBar(true);
        _objectiveCircle.SetEnableCircle(true);
        _objectiveCircle.Shrink(repairRadius);
        SetCircleActive(true);
        textHandler.textBase.gameObject.SetActive(true);
    }
    
    private void SetActiveProgressBar(bool isActive)
    {
        progressBase.SetActive(isActive);
    }
}
