using UnityEngine;

/// <summary>A piece of the level's geometry (walls, floors, corners) that charges and shards stop at.</summary>
public class LevelPiece : MonoBehaviour
{
}
