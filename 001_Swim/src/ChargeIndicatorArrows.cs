using UnityEngine;

/// <summary>
/// The boss's charge warning: arrows on the ground pointing at whom it is about to charge. It also
/// holds how fast the boss turns to its target and the bone its stun particles sit on.
/// </summary>
public class ChargeIndicatorArrows : MonoBehaviour
{
    public float RotateToTargetSpeed;
    public GameObject ChargeStunParticlesBoneMountObject;
    public GameObject Arrows;

    public void Show(GameObject target)
    {
        Arrows.SetActive(true);
        Vector3 direction = target.transform.position - transform.position;
        direction.y = 0;
        Arrows.transform.rotation = Quaternion.LookRotation(direction);
    }

    public void Hide()
    {
        Arrows.SetActive(false);
    }
}
