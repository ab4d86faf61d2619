/// <summary>A mission's star: at least value of its optional objectives completed.</summary>
public class StarConditionOptionalObjectives : StarConditionScript
{
    public override bool getIsSuccess()
    {
        int completed = 0;
        // Without a MissionController the count stays 0, so only a value of 0 or less succeeds.
        if (MissionController.Instance != null)
        {
            foreach (IObjectiveHandler objective in MissionController.Instance.getOptionalObjectives())
            {
                if (objective.IsFinished())
                {
                    completed++;
                }
            }
        }
        // The int count is compared with the float value, so a value of 1.5 needs two finished
        // objectives.
        return completed >= value;
    }

    public override string getDescription()
    {
        return string.Format(Localizer.text("STAR_CONDITION_OPTIONAL_OBJECTIVES"), value);
    }
}
