using UnityEngine;

/// <summary>Runs a boss's actions from its fight config.</summary>
public class BossBehaviour : MonoBehaviour
{
    public BossFightConfig BossFightConfig;
}
