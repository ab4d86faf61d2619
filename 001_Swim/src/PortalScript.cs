/*
 * Drives a portal's effect and sound sequence. Enabling shows the spawn effect, the portal effect
 * follows 2.2 seconds later, and the rumble and looping sound start 0.5 seconds after that, 2.7
 * seconds in total. TurnOffPortal stops emission on active child particle systems so live
 * particles finish, bursts ten explosion particles and stops the loop.
 */
using UnityEngine;

public class PortalScript : MonoBehaviour {
	[SerializeField]
	ParticleSystem spawnEffect;
	[SerializeField]
	ParticleSystem portalEffect;
	public ParticleSystem ExplosionParticles;
	// Use this for initialization
	void OnEnable () {
	
		spawnEffect.gameObject.SetActive (true);
		Invoke ("TurnOnPortal", 2.2f);
	}
	void OnDisable () {
		spawnEffect.gameObject.SetActive (false);
		portalEffect.gameObject.SetActive (false);
	}
	private void TurnOnPortal() {
		portalEffect.gameObject.SetActive (true);
		Invoke ("TurnOnPortalSound", 0.5f);
	}
	private void TurnOnPortalSound() {
		AudioManager.Instance.playSound (SoundIds.SOUND_ULTRA_BOSS_INTRO_RUMBLE);
		AudioManager.Instance.playSoundLoop (SoundIds.SOUND_ULTRA_BOSS_PORTAL_LOOP);
	}
	public void TurnOffPortal() {
		ParticleSystem[] pss = gameObject.GetComponentsInChildren <ParticleSystem>();
		for(int i=0;i<pss.Length;i++) {
		 ParticleSystem.EmissionModule em = pss [i].emission;
			em.enabled = false;	
		}

		ExplosionParticles.Emit (10);

		AudioManager.Instance.stopSoundLoop (SoundIds.SOUND_ULTRA_BOSS_PORTAL_LOOP);
	}
}
