/*
 * Drives a non-player unit each frame: it turns its MovementHandler and AttackHandler on and off,
 * picks targets and plays animations. Awake and OnEnable cache the rigidbody and the health
 * component and register the death callbacks. Start gathers the other handlers and fills the
 * spawn-effect pool. Update runs a one-time spawn phase, then chooses between moving and
 * attacking, refreshing targets at most every half second. The shared _lockInternalState flag
 * freezes that choice; it is set by the spawn phase or by lockInternalState. Once the unit is dead
 * Update calls kill, and reset re-arms the spawn phase so the unit can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIHandler : MonoBehaviour, IResetable {

	public bool isAnimationControllerActive;
	public AnimationClip run;
	public AnimationClip idle;
	public AnimationClip spawn;
	public PoolIds spawnEffect;
	public EnemyIds enemyId;
	public float runAnimationSpeed = 1.0f;
	public bool isPlayerOwned;
    public SoundIds SpawnSoundEffect = SoundIds.SOUND_NONE;
    [Range(0, 1)]
    public float SpawnSoundEffectProbability = 1;

    protected int _targetPriority;
	protected HealthHandler _healthHandler;
	protected AttackHandler _attackHandler;
	protected MovementHandler _movementHandler;
	protected StatusEffectHandler _statusHandler;
	protected Animation _animation;
	protected Collider _collider;
	protected Rigidbody _rigidBody;
    protected float _groundedY;

    public float BossModeScaler = 2.5f;
    public SoundIds deathSound;
    public bool recordKillFlag = true;

	protected bool _spawnPlayed;
	protected bool _spawnFinished;
	protected float _lastTargetCheckStamp;
	protected bool _lockInternalState;
	private Animator currentAnimator;
	private Coroutine _stateRoutine;
    private bool isPoolCreated;
    /// <summary>
    /// The child Animator is cached in both branches; when the legacy Animation path is in use it
    /// is disabled, so only the Animation component moves the model.
    /// </summary>
    protected virtual void Awake() {
		_rigidBody = GetComponent<Rigidbody>();
		if( isAnimationControllerActive ) {
			currentAnimator = GetComponentInChildren<Animator>();
		} else {
			currentAnimator = GetComponentInChildren<Animator>();
			if( currentAnimator ) {
				currentAnimator.enabled = false;
			}
		}
	}

	protected virtual void OnEnable( )
    {
        if(_rigidBody != null)
        {
            // Clears the Y freeze that Update sets once the unit is grounded, so a re-enabled unit
            // can move in Y again.
            _rigidBody.constraints = _rigidBody.constraints & ~RigidbodyConstraints.FreezePositionY;
        }
        // The transform y at which the box collider's bottom sits at world y 0, in unscaled units;
        // e.g. size.y 2 and center.y 0.5 give 0.5, which isGrounded then scales by localScale.y.
        _groundedY = GetComponent<BoxCollider>().size.y * 0.5f - GetComponent<BoxCollider>().center.y;

        _healthHandler = GetComponent<HealthHandler>();
		if( _healthHandler ) {
			// recordKillEvent reports the kill to GameData; CheckStarCondition notifies the level
			// controller when the player dealt the last hit.
			_healthHandler.addOnDeathCallback( new SimpleCallback( recordKillEvent ) );
			_healthHandler.addOnDeathCallback( new SimpleCallback( CheckStarCondition ) );
		}
	}

	protected virtual void OnDisable() {
		if( _healthHandler ) {
			_healthHandler.removeOnDeathCallback( new SimpleCallback( recordKillEvent ) );
			_healthHandler.removeOnDeathCallback( new SimpleCallback( CheckStarCondition ) );
		}
	}

	protected virtual void Start( ) {
		if( _healthHandler ) {
			// Lets nearby allies react whenever this unit is hit; see attackedBy.
			_healthHandler.attackedCallback = attackedBy;
		}

		_attackHandler = GetComponent<AttackHandler>();
		_movementHandler = GetComponent<MovementHandler>();
		_statusHandler = GetComponent<StatusEffectHandler>();
		_animation = GetComponentInChildren<Animation>();
		_collider = GetComponent<Collider>();
		// Run speed applies only to the legacy clip, and the run clip must exist on the Animation
		// component; on the Animator path the value is unused.
		if( _movementHandler && run && !isAnimationControllerActive ) {
			_animation[run.name].speed = runAnimationSpeed;
		}
		_lockInternalState = false;
		_lastTargetCheckStamp = 0.0f;

        // The pool is filled once per component instance; isPoolCreated also gates the spawn
        // effect in Update, so no effect appears unless this ran.
        if (!isPoolCreated && spawnEffect != PoolIds.POOLED_UNNASSIGNED)
        {
            PoolSpecs spawnEffectSpec = ListConfig<PoolSpecs, PoolIds>.getSpecs(spawnEffect);
            spawnEffectSpec.poolSize = spawnEffectSpec.initialPoolSize;
            ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(spawnEffectSpec);
            isPoolCreated = true;
        }
    }

    /// <summary>
    /// True when y is within 0.0001 of the resting height; e.g. _groundedY 0.5 with scale 2
    /// requires y to be 1.0.
    /// </summary>
    bool isGrounded()
    {
        return Mathf.Abs(transform.position.y - (_groundedY * transform.localScale.y)) < 0.0001f;
    }

	protected virtual void Update( ) {
		// Units beyond 1000 units in either direction on y are killed through their health, or
		// just deactivated if they have none.
		if( Mathf.Abs( transform.position.y ) > 1000.0f ) {
			if( _healthHandler ) {
				_healthHandler.setHealth( 0.0f );
			} else {
				gameObject.SetActive( false );
			}
		}

        //freeze y axis on ground to prevent enemies being colided by each other and being sent into the air
        if (_rigidBody != null
            && ((int)_rigidBody.constraints & (int)RigidbodyConstraints.FreezePositionY) == 0
            && isGrounded())
        {
            _rigidBody.constraints |= RigidbodyConstraints.FreezePositionY;
        }

		// Choosing between moving and attacking only happens while alive and unlocked; a dead unit
		// goes to kill instead.
		if( !_healthHandler || !_healthHandler.isDead() ) {
			if( !_lockInternalState ) {
				// Movement wins when an explicit movement vector is set; otherwise the attack
				// handler is allowed to run.
				if( _movementHandler && _movementHandler.movementVector.HasValue ) {
					_movementHandler.enabled = true;
				} else if( _attackHandler ) {
					_attackHandler.enabled = true;
				}

				// An attack in progress stops movement, unless it is zero priority; then the unit
				// keeps moving and keeps looking for a better target.
				if( _attackHandler && _attackHandler.isAttacking() ) {
					if( _movementHandler ) {
						_movementHandler.enabled = false;
					}
					if( _attackHandler.isZeroPriority() ) {
						if( _movementHandler ) {
							_movementHandler.enabled = true;
						}
						// findTarget stamps _lastTargetCheckStamp, so retargeting happens at most
						// once per 0.5 seconds.
						if( Time.time - _lastTargetCheckStamp > 0.5f ) {
							findTarget();
						}
					}
				} else {
					if( _movementHandler ) {
						_movementHandler.enabled = true;
					}
					// Retarget when movement is idle with no target, or when the attack target is
					// missing, inactive, has a disabled HealthHandler or has no health left.
					if( ( _movementHandler && _movementHandler.enabled && !_movementHandler.movementVector.HasValue && !_movementHandler.hasTarget() ) ||
						( _attackHandler && _attackHandler.enabled && ( _attackHandler.getTarget() == null || !_attackHandler.getTarget().activeSelf ||
							!_attackHandler.getTarget().GetComponent<HealthHandler>().enabled || _attackHandler.getTarget().GetComponent<HealthHandler>().getHealth() <= 0.0f ) ) ) {
						if( Time.time - _lastTargetCheckStamp > 0.5f ) {
							findTarget();
						}
					}
				}
			}
		} else {
			kill();
		}

		// Runs once per spawn. It plays the spawn clip if the model has it, locks the internal
		// state and disables both handlers, places a pooled effect and may play the spawn sound.
		if( !_spawnPlayed ) {
			if( spawn != null && _animation != null ) {
				AnimationClip c = _animation.GetClip( spawn.name );
				if( c != null ) {
					_animation.Play( spawn.name );
				}
				_lockInternalState = true;
				if( _movementHandler ) {
					_movementHandler.enabled = false;
				}
				if( _attackHandler ) {
					_attackHandler.enabled = false;
				}
			}
			if( spawnEffect != PoolIds.POOLED_UNNASSIGNED && isPoolCreated ) {
                ListConfig<PoolSpecs, PoolIds>.getFromPool( spawnEffect ).transform.position = this.transform.position;
			}

			if( SpawnSoundEffect != SoundIds.SOUND_NONE ) {
				// A draw in [0, 1] against the probability; 0.3 plays the sound about 30% of the
				// time, and 1 always plays it.
				float LotteryValue = UnityEngine.Random.Range( 0.0f, 1.0f );
				if( LotteryValue <= SpawnSoundEffectProbability ) {
					AudioManager.Instance.playSoundAttenuated( SpawnSoundEffect, this.transform );
				}
			}

			_spawnPlayed = true;
		}

		// The spawn phase ends on the first frame no legacy clip is playing, or at once with no
		// Animation component; it then re-enables both handlers and unlocks.
		if( _spawnPlayed && !_spawnFinished ) {
			if( _animation == null || !_animation.isPlaying ) {
				_spawnFinished = true;
				if( _movementHandler ) {
					_movementHandler.enabled = true;
				}
				if( _attackHandler ) {
					_attackHandler.enabled = true;
				}
				_lockInternalState = false;
			}
		} else {
			// After spawning: idle when movement has reached or lacks a target, run while moving,
			// idle when neither moving nor attacking; the Animator path sets IsWalking instead of
			// playing clips.
			if( _movementHandler && _movementHandler.enabled ) {
				if( _movementHandler.hasReachedTarget() ||
					!_movementHandler.hasTarget() ) {

					if( idle != null && !isAnimationControllerActive ) {
						_animation.Play( idle.name );

					} else if( isAnimationControllerActive ) {
                        currentAnimator.SetBool("IsWalking", false);
                    }
				} else if( run != null && !isAnimationControllerActive ) {
					_animation.Play( run.name );

				} else if( isAnimationControllerActive ) {
					currentAnimator.SetBool("IsWalking", true);
                }
			} else if( _attackHandler && !_attackHandler.isAttacking() ) {
				if( idle != null && !isAnimationControllerActive ) {
					_animation.Play( idle.name );

				} else if( isAnimationControllerActive ) {
                    currentAnimator.SetBool("IsWalking", false);
                }
			}
		}
	}

	/// <summary>
	/// Stops the legacy clips, or on the Animator path sets IsStopped and disables the Animator;
	/// startAnimation reverses only the Animator case.
	/// </summary>
	public void stopAnimation( ) {
		if( _animation != null && !isAnimationControllerActive ) {
			_animation.Stop();
		} else if( isAnimationControllerActive ) {
            currentAnimator.SetBool("IsStopped", true);
            currentAnimator.enabled = false;
        }
	}

	public void startAnimation() {
		if( isAnimationControllerActive ) {
            currentAnimator.SetBool("IsStopped", false);
            currentAnimator.enabled = true;
		}
	}

	/// <summary>
	/// Locks the internal state for the given seconds; a new call cancels the pending unlock, so
	/// the latest duration counts from now.
	/// </summary>
	public void lockInternalState( float time ) {
		_lockInternalState = true;
		if( _stateRoutine != null ) {
			StopCoroutine( _stateRoutine );
		}
		_stateRoutine = StartCoroutine( unlockState( time ) );
	}

	private IEnumerator unlockState( float delay ) {
		yield return new WaitForSeconds( delay );
		_stateRoutine = null;
		_lockInternalState = false;
	}

	/// <summary>
	/// Uses the collider's bounds centre when there is a collider, else the transform position.
	/// </summary>
	protected Vector3 getCenter() {
		if( _collider ) {
			return _collider.bounds.center;
		}
		return transform.position;
	}

	/// <summary>
	/// Asks LevelInfo for the closest friendly-type object, adjusted by priority, and hands it to
	/// both handlers; if none is found the previous target stays.
	/// </summary>
	protected virtual void findTarget( ) {
		_lastTargetCheckStamp = Time.time;

		GameObject theTarget = LevelInfo.Instance.findClosestPriorityAdjusted( getCenter(), HealthType.TYPE_FRIENDLY );
		if( theTarget != null ) {
			AttackTarget targetHandler = theTarget.GetComponent<AttackTarget>();
			// Targets without an AttackTarget count as priority 0.
			_targetPriority = targetHandler == null ? 0 : targetHandler.defaultPriority;
			if( _attackHandler ) {
				_attackHandler.setTarget( theTarget );
			}

			if( _movementHandler ) {
				_movementHandler.setTarget( theTarget );
			}
		}
	}

	private void recordKillEvent( ) {
		if( recordKillFlag ) {
			GameData.Instance.recordKill( enemyId , this.gameObject );
		}
	}

	protected virtual void kill() {
		kill( true , true );
	}

	/// <summary>
	/// With recordDeath false the kill is not recorded in GameData, and the enemy spawn count is
	/// decreased instead.
	/// </summary>
	public virtual void kill( bool playDeathSound , bool recordDeath ) {
		if( !recordDeath ) {
			// Removing the callback before _healthHandler.kill stops recordKillEvent from firing
			// for this death; this branch needs a HealthHandler.
			_healthHandler.removeOnDeathCallback( new SimpleCallback( recordKillEvent ) );
			GameData.Instance.DecreaseEnemySpawnCount();
		}

		if( isAnimationControllerActive ) {
			currentAnimator.SetBool("IsDeath", true);
		}

		if( playDeathSound && deathSound != SoundIds.SOUND_NONE) {
			AudioManager.Instance.playSoundAttenuated( deathSound, transform );
		}

		if( _movementHandler ) {
			_movementHandler.enabled = false;
			_movementHandler.setTarget( (GameObject)null );
		}
		if( _attackHandler ) {
			_attackHandler.enabled = false;
            _attackHandler.StopAllCoroutines();
            _attackHandler.setTarget( null );
		}
		// Both handlers are already disabled with targets cleared and attack coroutines stopped; a
		// unit without health is simply deactivated.
		if( _healthHandler ) {
			_healthHandler.kill();
		} else {
			gameObject.SetActive( false );
		}
		if( _stateRoutine != null ) {
			StopCoroutine( _stateRoutine );
			_stateRoutine = null;
		}
	}

	/// <summary>
	/// Points same-type units within 4 units at the attacker. Each is picked with chance (4 - d) /
	/// 4 at distance d, e.g. 75% at 1 unit, and only if its current target priority is below the
	/// attacker's.
	/// </summary>
	protected virtual void attackedBy( GameObject attacker ) {
		if( attacker == null ) {
			return;
		}

		List<ObjectInfo> enemies = LevelInfo.Instance.getObjectsInArea( transform.position, 4.0f );
		AttackTarget attackerHandler = attacker.GetComponent<AttackTarget>();
		int attackerPriority = attackerHandler == null ? 0 : attackerHandler.attackerPriority;
		for( int i = 0; i < enemies.Count; i++ ) {
			if( enemies[i].aiHandler == null || enemies[i].healthHandler == null || enemies[i].healthHandler.type != _healthHandler.type ) {
				continue;
			}
			float random = Random.Range( 0.0f, 4.0f );
			if( random < Vector3.Distance( enemies[i].obj.transform.position, this.transform.position ) ) {
				continue;
			}

			if( enemies[i].aiHandler._targetPriority >= attackerPriority ) {
				continue;
			}

			// This tests the hit unit's own attack state, so allies are alerted only while this
			// unit is not attacking.
			if( _attackHandler == null || !_attackHandler.isAttacking() ) {
				enemies[i].aiHandler._targetPriority = attackerPriority;
				AttackHandler targetAttackHandler = enemies[i].aiHandler._attackHandler;
				if( targetAttackHandler ) {
					targetAttackHandler.setTarget( attacker );
				}
				MovementHandler targetMovementHanlder = enemies[i].aiHandler._movementHandler;
				if( targetMovementHanlder ) {
					targetMovementHanlder.setTarget( attacker );
				}
			}
		}
	}

	/// <summary>
	/// Called on reuse: clears the spawn flags so the next Update replays the spawn phase, restarts
	/// the spawn clip, cancels any unlock timer and zeroes velocity.
	/// </summary>
	public virtual void reset( ) {
		_spawnPlayed = false;
		_spawnFinished = false;
		if( _animation != null ) {
			_animation.Stop();
			if( spawn != null ) {
				AnimationClip c = _animation.GetClip( spawn.name );
				if( c != null ) {
					_animation.Play( spawn.name );
				}
			}
		}
		if( _stateRoutine != null ) {
			StopCoroutine( _stateRoutine );
		}
		_stateRoutine = null;

		if( _rigidBody != null ){
			_rigidBody.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Fires the level's AI-kill callback only when the player dealt the last damage and a level
	/// controller with a callback exists.
	/// </summary>
	void CheckStarCondition()
	{
		if(_healthHandler.isLastDamageFromPlayer 
		   && LevelController.Instance
		   && LevelController.Instance.AIKillCallback != null )
		{
			LevelController.Instance.AIKillCallback();
		}
	}
}
