/*
 * Moves the boss toward its target until it is within TargetDistance. If it starts close enough,
 * it ends at once. Otherwise it adds a TargetChaseHandler with fixed settings, sets IsMoving, and
 * checks the distance at the end of each frame. When in range it removes the handler, clears
 * IsMoving and signals the end.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "NewBossAction", menuName = "Config/BossActions/RhinoMoveToPlayerAction")]
public class RhinoMoveToPlayerAction : BossAction {
    private Animator animator;
    public float TargetDistance = 8;
    public float MovementSpeed = 4;
    private Coroutine movementCoroutine;
    private TargetChaseHandler targetChaseHandler;
    private GameObject _parent;

    public override void Initialize() {

    }

    public override void StartAction(GameObject parent, GameObject target = null) {
        _parent = parent;
        // target must not be null, because its position is read right away.
        var distance = Vector3.Distance(parent.transform.position, target.transform.position);
        
        if (distance <= TargetDistance)
        {
            // Ends before the animator or chase handler is touched, so no component is added in
            // this case.
            callActionEnded();
            return;
        }
        
        animator = parent.GetComponent<Animator>();
        
        // A new chase handler is added on each start. Both the normal end and StopAction destroy
        // it.
        targetChaseHandler = parent.AddComponent<TargetChaseHandler>();
        targetChaseHandler.speed = MovementSpeed;
        targetChaseHandler.maxDistance = 1;
        targetChaseHandler.minDistance = -1;
        targetChaseHandler.timeCompensationLimit = 0.5f;
        targetChaseHandler.maxTimeCompensation = 4;
        targetChaseHandler.maxAngleDelta = 270;
        targetChaseHandler.minMovementTime = 0.7f;
        targetChaseHandler.requireLineOfSight = true;
        targetChaseHandler.setTarget(target);

        animator.SetBool("IsMoving", true);
        movementCoroutine = LevelController.Instance.StartCoroutine(actionCoroutine(parent, target));
    }

    private IEnumerator actionCoroutine(GameObject parent, GameObject target = null) {
        while (true)
        {
            // Full 3D distance, so a height difference counts toward TargetDistance.
            float distanceToTarget = Vector3.Distance(parent.transform.position, target.transform.position);
            if (distanceToTarget <= TargetDistance)
            {
                break;
            }
            
            yield return CoroutineUtils.General.WaitForEndOfFrame;
        }
        
        Destroy(targetChaseHandler);
        animator.SetBool("IsMoving", false);
        callActionEnded();
    }
    
    public override void AnimationEvent(string param) {
    }

    /// <summary>
    /// Does nothing unless the movement coroutine was started, which skips the immediate-end case.
    /// </summary>
    public override void StopAction() {
        if (movementCoroutine != null) {
            animator.SetBool("IsMoving", false);
            Destroy(targetChaseHandler);
            LevelController.Instance.StopCoroutine(movementCoroutine);
        }
    }
}
