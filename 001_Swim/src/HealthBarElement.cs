using UnityEngine;

/// <summary>A health bar shown over a character.</summary>
public class HealthBarElement : MonoBehaviour
{
}
