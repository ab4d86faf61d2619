// Stand-in for Unity Standard Assets' ThirdPersonCharacter (as modified by this project), written from this project's calls.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    /// <summary>
    /// A plain character mover: Move keeps the movement vector, steps the character along it by
    /// the given amount (the caller passes speed × Time.deltaTime) and turns it to face the way it
    /// moves; Stop clears the movement. The animator only keeps the values set on it.
    /// </summary>
    public class ThirdPersonCharacter : MonoBehaviour
    {
        public Animator m_Animator;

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
            transform.position = transform.position + move * amount;
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (flat.x != 0f || flat.z != 0f)
            {
                transform.rotation = Quaternion.LookRotation(flat);
            }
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
