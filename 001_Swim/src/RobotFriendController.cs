using UnityEngine;

/// <summary>A robot that fights beside the player; spawnEffect is the pooled effect shown when it appears.</summary>
public class RobotFriendController : MonoBehaviour
{
    public PoolIds spawnEffect;
}
