using UnityEngine;
using UnityEngine.UI;

/// <summary>The circle around a downed player that teammates stand in to revive it.</summary>
public class RevivePlayerHandler : MonoBehaviour
{
    public Image progressFill;
}
