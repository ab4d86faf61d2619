/*
 * Base for components that act on a target GameObject when a bullet hits it.
 */
using UnityEngine;

public abstract class BulletHitReaction : MonoBehaviour
{
    public abstract void react(GameObject target);
}
