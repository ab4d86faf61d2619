using UnityEngine;

/// <summary>Marks an object enemies may attack, with the priority they give it.</summary>
public class AttackTarget : MonoBehaviour
{
    public int defaultPriority;
    public int attackerPriority;
}
