/*
 * Extends the defend objective with a second phase: after the chargers are defended, the player
 * must stand in the circle to collect a battery. Update drives the base defend logic with a
 * multiplier tied to surviving chargers, then switches to collectBattery once the defend phase
 * ends. Completion is reported only after the battery is collected.
 */
using UnityEngine;

public class ObjectiveDefendChargers : ObjectiveDefendTarget {

	public GameObject[] chargingEffects;
	public GameObject pickupObject;
	public GameObject warpEffect;
	public float collectTime = 2.0f;
	public string pickingUpText;
	public string pickUpText;

	bool _itemCollected;
	float _currentCollectTime;

	public override bool IsFinished() {
		return _itemCollected;
	}

	public override float GetProgress() {
		// Reports defend progress during the first phase and collection progress after it, both
		// clamped at 1.
		float progress = isDefendPhaseFinished() ? _currentCollectTime / collectTime : _currentDefendTime / defendTime;
		return Mathf.Min(progress, 1f);
	}

    public override void finishDefending() {
		_objectiveCircle.canBeDeactivated = true;
		// Prepares the collection phase: the circle may now deactivate, enemies stop targeting the
		// chargers, and spawning stops.
		_objectiveCircle.Shrink(3.0f);
		for (int i = 0; i < _attackTarget.Length; i++) {
			_attackTarget[i].defaultPriority = 0;
		}
		_spawner.setActive(false);
		StartCoroutine(hideProgress(true, false));
	}

    public override void DebugFinish() {
        _itemCollected = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

	void collectBattery() {
		// Computed before this frame's change, so the fill lags by one frame.
		float progress = _itemCollected ? 1f : Mathf.Min(_currentCollectTime / collectTime, 1f);

		if (_objectiveCircle.isActivated()) {
            _ingameText.showText(Localizer.text(pickingUpText));
            _currentCollectTime += Time.deltaTime;
			if (_currentCollectTime > collectTime) {
                if (warpEffect != null) Instantiate(warpEffect, transform, false);
                if (pickupObject != null) pickupObject.SetActive(false);
				_itemCollected = true;
				objectiveCompleted();
            }
        } else { 
            _ingameText.showText(Localizer.text(pickUpText));
            if (_currentCollectTime > 0) {
                _currentCollectTime = Mathf.Max(_currentCollectTime - Time.deltaTime, 0);
            }
        }
        timerProgressFill.fillAmount = progress;
	}

	void updateChargingEffects() {
		bool shouldActivate = _isDefendTimerOn && !isDefendPhaseFinished();
		// Bounded by both arrays. An effect shows only while the defend timer runs and its charger
		// exists and is alive.
		for (int i = 0; i < _healthHandler.Length && i < chargingEffects.Length; i++) {
			chargingEffects[i].SetActive(shouldActivate && !_healthHandler[i].IsUnityNull() && !_healthHandler[i].isDead());
		}
	}

	public override void Update() {
		updateChargingEffects();
		if (!isDefendPhaseFinished()) {
			// Two per living charger: three alive give 6, and none give 0.
			_defendTimeMultiplier = 2f * getNumberOfAliveDefendTargets();
			base.Update();
		} else if (!_itemCollected) {
			collectBattery ();
		}
	}
}
