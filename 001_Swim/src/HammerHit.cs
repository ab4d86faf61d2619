/*
 * Area hit that runs when the object is enabled with Owner set. HitWave shakes the camera, then
 * damages and pushes each hostile health handler within a radius set by upgrades. Disabling clears
 * Owner, so a reused object needs Owner set again before it is enabled.
 */
using UnityEngine;

public class HammerHit : MonoBehaviour
{

	public Skill HammerSkillReference;
	public GameObject Owner;
	public float ExplosionForceBase = 100f;

	void OnEnable()
	{
		if(Owner != null)
		{
			HitWave();
		}
	}

	void OnDisable()
	{
		Owner = null;
	}
	
	private void HitWave()
	{
		// Both the radius and the damage come from the referenced skill's upgrade values.
		var radius = HammerSkillReference.GetSkillValue(GameData.Instance.getSkills().RadiusIncreaseUpgrade);
		var damageMultiplier = HammerSkillReference.GetSkillValue(GameData.Instance.getSkills().DamageIncreaseUpgrade);
		if(GameData.Instance.isLiveEventVersus())
			damageMultiplier *= SWRVE.GetResourceAttribute<float>("Gear_SpaceHammer", "DeathmatchDamageMultiplier", 1);
		LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shake(0.4f, 1.2f, gameObject.transform.position);
		
		Collider[] m_Colliders = Physics.OverlapSphere(transform.position, radius);
		foreach (var collider in m_Colliders)
		{
			HealthHandler handler = collider.GetComponent<HealthHandler>();

			// Only hostile targets other than Owner are hit, and the level's player is passed as
			// the attacker.
			if (handler != null && handler.type == HealthType.TYPE_HOSTILE && (Owner != null && handler.gameObject != Owner))
			{
				handler.getHit(Vector3.zero, damageMultiplier, DamageType.TYPE_DEFAULT, LevelController.Instance.player, true, "SPACE_HAMMER");

				Rigidbody hitObject = handler.GetComponent<Rigidbody>();
				// The push scales with damage; e.g. base 100 and damage 3 give an impulse of 300,
				// which weakens with distance across the radius.
				if (hitObject != null)
					hitObject.AddExplosionForce(ExplosionForceBase * damageMultiplier, transform.position, radius, 0f, ForceMode.Impulse);
			}
		}
	}
}
