using UnityEngine;

/// <summary>The game's difficulty settings, beside GameData.</summary>
public class DifficultyManager : MonoBehaviour
{
}
