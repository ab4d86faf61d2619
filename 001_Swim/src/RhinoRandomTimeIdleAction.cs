/*
 * Keeps the boss idle for a random time while it turns toward its target. StartAction clears four
 * animator flags, picks IdleTime, and starts a routine on LevelController. The routine adds
 * UpdateTime to ActionTime on each step and rotates until the total reaches IdleTime, then calls
 * callActionEnded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/RhinoRandomTimeIdleAction")]
public class RhinoRandomTimeIdleAction : BossAction {

    private Animator animator;
    public float IdeTimeMin = 1f;
    public float IdleTimeMax = 3f;

    private Coroutine waitCoroutine;
    private GameObject _parent;
    private GameObject _target;
    private float ActionTime;
    private float IdleTime = 1f;
    private float RotateToTargetSpeed;
    
    private float UpdateTime = 0.01f;
    private WaitForSeconds UpdateWaitTime = CoroutineUtils.General.WaitFor10Ms;

    public override void Initialize() {
    }

    public override void StartAction(GameObject parent, GameObject target = null) {
        _parent = parent;
        _target = target;
        animator = parent.GetComponent<Animator>();
        animator.SetBool("IsMoving", false);
        animator.SetBool("IsStunned", false);
        animator.SetBool("IsPreCharging", false);
        animator.SetBool("IsCharging", false);

        // The float overload of Random.Range includes both ends. With 1 and 3, an IdleTime of 2.0
        // takes about 200 steps.
        IdleTime = Random.Range(IdeTimeMin, IdleTimeMax);
        ActionTime = 0;

        // The parent must have a ChargeIndicatorArrows component, or this line throws.
        RotateToTargetSpeed = parent.GetComponent<ChargeIndicatorArrows>().RotateToTargetSpeed;

        waitCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private void RotateToTarget()
    {
        var targetRotation = Quaternion.LookRotation(_target.transform.position - _parent.transform.position);
        _parent.transform.rotation = Quaternion.Slerp(_parent.transform.rotation, targetRotation, UpdateTime * RotateToTargetSpeed);
    }
    
    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null) {
        while (true)
        {
            ActionTime += UpdateTime;
            // The time check runs before rotating, so the final step does not turn the boss.
            if (ActionTime >= IdleTime)
            {
                break;
            }

            RotateToTarget();
            yield return UpdateWaitTime;
        }

        callActionEnded();
    }

    public override void AnimationEvent(string param) {
    }

    /// <summary>
    /// Stops only the routine, so callActionEnded is never raised for a stopped idle.
    /// </summary>
    public override void StopAction() {
        if (waitCoroutine != null) {
            LevelController.Instance.StopCoroutine(waitCoroutine);
        }
    }
}
