using UnityEngine;

/// <summary>Checks whether a mission's star condition was met.</summary>
public abstract class StarConditionScript : MonoBehaviour
{
    public abstract bool getIsSuccess();
}
