/*
 * Shows a cone-shaped beam whose radius a caller sets repeatedly. The first call with a radius of
 * 0.5 or less while no sequence runs starts two coroutines. One shows the shoot effect 0.35
 * seconds before explosionDelay. The other, at explosionDelay, swaps the spikes for the impact
 * effects, shakes the camera and clears the flag so another sequence can start.
 */
using UnityEngine;
using System.Collections;

public class VFX_laserBeamSize : MonoBehaviour {
	public ParticleSystem laserBeamEffect;
	public ParticleSystem shootEffect;
	public ParticleSystem burnGround;
	public ParticleSystem spikes;
	public ParticleSystem impact;
	public ParticleSystem impactSmall;
	public ParticleSystem explosion;
	public float Dealy;
	private ParticleSystem.ShapeModule particleShape;
	private float playSoundDelay = 1f;
	float soundTimeStamp = 0.0f;
	private CameraFollow mainCamera;
	private bool _coroutineStarted;
	void OnEnable () {
		laserBeamEffect.gameObject.SetActive (true);

		// ShapeModule is a handle onto the live particle system, so later radius writes to this
		// cached copy take effect.
		particleShape = laserBeamEffect.shape;
		particleShape.shapeType = ParticleSystemShapeType.Cone;
		mainCamera = CameraMain.main.GetComponent<CameraFollow> ();
	
	}
	public void setRadiusOfEffect(float newRadius, float explosionDelay) {
		if (laserBeamEffect != null) {
			laserBeamEffect.gameObject.SetActive (true);
			particleShape.radius = newRadius;
		}
		// start effect when we will see full glyph
		if ( laserBeamEffect != null && particleShape.radius <= 0.5f  && !_coroutineStarted) {
			_coroutineStarted = true;
			StartCoroutine (turnOnShootEffect(explosionDelay - 0.35f));
			StartCoroutine (turnSetProperEffects (explosionDelay));
			
		}
	}
	public void reset() {
		laserBeamEffect.gameObject.SetActive (false);
		burnGround.gameObject.SetActive (false);
		impact.gameObject.SetActive (false);
		impactSmall.gameObject.SetActive (false);
		explosion.gameObject.SetActive (false);
	}
	IEnumerator turnOnShootEffect(float delay) {
		yield return new WaitForSeconds(delay);
		shootEffect.gameObject.SetActive (true);
	}
	IEnumerator turnSetProperEffects(float delay) {
		yield return new WaitForSeconds(delay);
		spikes.gameObject.SetActive (false);
		burnGround.gameObject.SetActive (true);
		impact.gameObject.SetActive (true);
		impactSmall.gameObject.SetActive (true);
		explosion.gameObject.SetActive (true);
		if (mainCamera) {
			mainCamera.shake (0.1f, 1f);
		}
		_coroutineStarted = false;

		// The explosion sound plays at most once per playSoundDelay (1 second), even when
		// sequences overlap.
		if (Time.time - soundTimeStamp > playSoundDelay) {
			AudioManager.Instance.playSound (SoundIds.SOUND_ORBITAL_STRIKE_EXPLOSION);
			soundTimeStamp = Time.time;
		}
	}
}
