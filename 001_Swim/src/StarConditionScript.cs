using UnityEngine;

/// <summary>Checks whether a mission's star condition was met, against the value the mission set.</summary>
public abstract class StarConditionScript : MonoBehaviour
{
    public float value;

    public abstract bool getIsSuccess();

    /// <summary>The condition as the player reads it.</summary>
    public abstract string getDescription();
}
