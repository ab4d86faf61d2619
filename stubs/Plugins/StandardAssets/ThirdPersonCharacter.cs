// Stand-in for Unity Standard Assets' ThirdPersonCharacter (as modified by this project), written from this project's calls.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    /// <summary>
    /// A plain character mover: Move keeps the movement vector, steps the character along it by
    /// the given amount (the caller passes speed × Time.deltaTime), stopping at a solid body, and turns
    /// it to face the way it moves; Stop clears the movement. The animator only keeps the values set on it.
    /// </summary>
    public class ThirdPersonCharacter : MonoBehaviour
    {
        public Animator m_Animator;

        private const float ContactOffset = 0.01f;

        private Vector3 movementVector;

        private void Awake()
        {
            m_Animator = GetComponent<Animator>();
            if (m_Animator == null)
            {
                m_Animator = gameObject.AddComponent<Animator>();
            }
        }

        public void Move(Vector3 move, bool crouch, bool jump, bool forceMove, float amount)
        {
            movementVector = move;
            transform.position = transform.position + StepToSolidBody(move * amount);
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (flat.x != 0f || flat.z != 0f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
        }

        // The step, cut short where the character's capsule would meet a solid body (a non-trigger collider with a
        // Rigidbody), as the engine's physics stops the character there: a hair short, so that a body that then moves
        // into the character begins a contact; and none further into a body that has moved into the character.
        private Vector3 StepToSolidBody(Vector3 step)
        {
            CapsuleCollider capsule = GetComponent<CapsuleCollider>();
            if (capsule == null || step.sqrMagnitude == 0f)
            {
                return step;
            }
            Vector3 from = transform.position;
            foreach (Collider body in Physics.OverlapSphere(from, capsule.radius))
            {
                if (IsSolidBody(body) && Vector3.Dot(step, body.bounds.center - from) > 0f)
                {
                    return Vector3.zero;
                }
            }
            foreach (RaycastHit hit in Physics.SphereCastAll(new Ray(from, step), capsule.radius, step.magnitude, ~0))
            {
                if (IsSolidBody(hit.collider))
                {
                    return step.normalized * Mathf.Max(0f, hit.distance - ContactOffset);
                }
            }
            return step;
        }

        private bool IsSolidBody(Collider collider)
        {
            return !collider.isTrigger && collider.attachedRigidbody != null && collider.attachedRigidbody.gameObject != gameObject;
        }

        public Vector3 getMovementVector()
        {
            return movementVector;
        }

        public void Stop()
        {
            movementVector = new Vector3(0f, 0f, 0f);
        }
    }
}
