using UnityEngine;

/// <summary>A piece of the level's scenery (rock, wall, building) that shells burst on and chargers stop at.</summary>
public class LevelPiece : MonoBehaviour
{
}
