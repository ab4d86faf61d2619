using UnityEngine;

/// <summary>
/// The screen shown in a coop event while the player is dead, waiting to be revived.
/// </summary>
public class CoopRevivieScreen : MonoBehaviour
{
}
