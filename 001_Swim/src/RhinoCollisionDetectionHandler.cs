/*
 * Watches what the charging boss runs into and reports the hits that should stun it. Friendly
 * health holders always take DamageAmount. Players among them count as a registered hit, carrying
 * the push direction, while other friendlies are knocked away and the charge goes on. Level
 * geometry counts as a hit with a zero direction, apart from excluded pieces, bullets and floors.
 * Registered hits go to HitRegisteredAction with the struck object's health, or negative infinity
 * when it has none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RhinoCollisionDetectionHandler : MonoBehaviour
{
    public Action<Vector3, float> HitRegisteredAction;
    private Rigidbody RB;
    public float DamageAmount = 20;
    private DifficultyManager DiffManager;
    private Vector3 ChargeCollisionVector = Vector3.zero;
    /// <summary>
    /// Matched by exact name in the first test and by substring in the loop below, so suffixed
    /// copies are ignored as well.
    /// </summary>
    private static readonly List<string> NotCollidingElements = new List<string> { "glacialis_plane2_mesh", "glacialis_CornerSmall", "glacialis_CornerSmall(Clone)" };

    // Start is called before the first frame update
    private void Start()
    {
        RB = GetComponent<Rigidbody>();
        DiffManager = GameData.Instance.GetDifficultyManager();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    void OnCollisionEnter(Collision other)
    {
        HealthHandler handler = other.gameObject.GetComponent<HealthHandler>();
        bool HitRegistered = false;
        bool HitCollision = false;

        if (handler != null)
        {

            if (handler.type == HealthType.TYPE_FRIENDLY)
            {
                // Points from the boss to the struck object; for a player it becomes the recoil
                // direction.
                ChargeCollisionVector = (other.gameObject.transform.position - this.gameObject.transform.position).normalized;
                if (LevelController.Instance.getPlayers().Contains(other.gameObject) == false)
                {
                    HitCollision = true;
                    Rigidbody otherRB = handler.gameObject.GetComponent<Rigidbody>();
                    if (otherRB != null)
                    {
                        // Non-player friendlies are pushed out of the way with a fixed impulse and
                        // never stop the charge.
                        otherRB.AddForce(ChargeCollisionVector * 200, ForceMode.Impulse);
                    }
                }
                else
                {
                    HitRegistered = true;
                }

                // Damage is dealt to every friendly hit, player or not.
                handler.getHit(Vector3.zero, DamageAmount, DamageType.TYPE_DEFAULT, this.gameObject, false, string.Empty);
            }
        }
        else
        {
            LevelPiece levelPiece = other.gameObject.GetComponentInParent<LevelPiece>();
            if (levelPiece != null && NotCollidingElements.Contains(other.gameObject.name) == false && other.gameObject.tag.Equals("Bullet") == false)
            {
                // Wall pieces count even when tagged as floor; other pieces count unless their tag
                // contains Floor.
                if (other.gameObject.name.Contains("glacialis_Wallpiece") || other.gameObject.tag.Contains("Floor") == false)
                {
                    for (int i = 0; i < NotCollidingElements.Count; i++)
                    {
                        if (other.gameObject.name.Contains(NotCollidingElements[i]))
                        {
                            return;
                        }
                    }
                    HitRegistered = true;
                    // A zero direction tells the receiver not to push the player back.
                    ChargeCollisionVector = Vector3.zero;
                }
            }
        }

        if (HitRegistered && HitRegisteredAction != null)
        {
            HitRegisteredAction(ChargeCollisionVector, handler != null ? handler.getHealth() : Mathf.NegativeInfinity);
        }
    }

}
