using System;

/// <summary>One of a mission's star conditions: the script that checks it and the value it asks for.</summary>
[Serializable]
public class StarCondition
{
    public StarConditionScript starConditionScript;
    public float starConditionValue;

    /// <summary>Hands the mission's value to the script, which checks and describes the condition with it.</summary>
    public void setStarConditionValue()
    {
        starConditionScript.value = starConditionValue;
    }
}
