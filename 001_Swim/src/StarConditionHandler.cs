using System;
using UnityEngine;

/// <summary>Shows one star condition of the mission in the objectives tracker.</summary>
public class StarConditionHandler : MonoBehaviour
{
    public void setStarCondition(StarCondition starCondition, bool obtained)
    {
        throw new NotImplementedException("missions: comes with its own issue");
    }
}
