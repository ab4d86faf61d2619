using System;

/// <summary>One of a mission's star conditions and the script that checks it.</summary>
[Serializable]
public class StarCondition
{
    public StarConditionScript starConditionScript;
}
