using UnityEngine;

/// <summary>
/// Shows one star condition of the mission in the objectives tracker, in a row of the tracker's
/// template: its name text holds the condition, its checkmark whether the star is obtained.
/// </summary>
public class StarConditionHandler : MonoBehaviour
{
    public void setStarCondition(StarCondition starCondition, bool obtained)
    {
        ObjectiveDisplay row = GetComponent<ObjectiveDisplay>();
        starCondition.setStarConditionValue();
        row.ObjectiveName.text = starCondition.starConditionScript.getDescription();
        row.Checkmark.gameObject.SetActive(obtained);
    }
}
