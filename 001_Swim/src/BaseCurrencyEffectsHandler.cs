/*
 * Drives the particle and sound feedback for one currency display. CurrencyAmountIncreased turns
 * on emission of the gain particles and restarts a timer coroutine. After 1000 ms that timer plays
 * the loop sound and starts KillSound, which stops the sound 1200 ms later; 200 ms after the sound
 * starts, the timer turns emission off. Spending, shortage and the special effect are one-shot
 * emits or plays.
 */
using UnityEngine;
using System.Collections;

public class BaseCurrencyEffectsHandler : MonoBehaviour
{

	//Visual Effects for generated Currency
	public ParticleSystem CurrencyGainedParticles;

	//Visual Effects for used Currency
	public ParticleSystem CurrencySpentParticles;

	//Visual Effect for not enough Currency
	public ParticleSystem NotEnoughCurrencyParticles;
	public ParticleSystem CurrencyFlyEndSpecialParticles;

	/// <summary>
	/// Holds the running timer so that a new gain can cancel it, which keeps emission on until 1200
	/// ms after the latest call.
	/// </summary>
	private Coroutine delayedSoundAndParticlesDisable;

	public void CurrencyAmountIncreased(){
		if (CurrencyGainedParticles != null) {
			ParticleSystem.EmissionModule CurrencyGainedParticlesEmission = CurrencyGainedParticles.emission;
			CurrencyGainedParticlesEmission.enabled = true;

			if (delayedSoundAndParticlesDisable != null) {
				StopCoroutine (delayedSoundAndParticlesDisable);
			}
			delayedSoundAndParticlesDisable = StartCoroutine (soundAndParticlesDisable ());
		}
	}

	public void NotEnoughCurrency(){
		if(NotEnoughCurrencyParticles != null){
			NotEnoughCurrencyParticles.Emit(1);
		}
		AudioManager.Instance.playSound (ListConfig<SoundSpecs, SoundIds>.getSpecs (SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false, 1);
	}

	public void CurrencyAmountDecreased(){
		CurrencySpentParticles.Emit(5);
	}

	private IEnumerator soundAndParticlesDisable(){
		yield return CoroutineUtils.General.WaitFor1000Ms;
		AudioManager.Instance.playSound (ListConfig<SoundSpecs, SoundIds>.getSpecs (SoundIds.SOUND_EXP_LOOP), false, 1);

		// KillSound runs as a separate coroutine, so stopping the outer timer does not cancel a
		// sound stop that is already scheduled here.
		StartCoroutine(KillSound());

		yield return CoroutineUtils.General.WaitFor200Ms;
		ParticleSystem.EmissionModule CurrencyGainedParticlesEmission = CurrencyGainedParticles.emission;
		CurrencyGainedParticlesEmission.enabled = false;
	}

    private IEnumerator KillSound() {
        yield return CoroutineUtils.General.WaitFor1200Ms;
        AudioManager.Instance.stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP), false);
    }

	public void CurrencySpecialParticles(){
		if (CurrencyFlyEndSpecialParticles != null) {
			CurrencyFlyEndSpecialParticles.Play ();
		}
	}
}
