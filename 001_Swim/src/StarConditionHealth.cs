/// <summary>A mission's star: the player ends it with at least value percent of health.</summary>
public class StarConditionHealth : StarConditionScript
{
    public override bool getIsSuccess()
    {
        return LevelController.Instance != null && LevelController.Instance.player.GetComponent<HealthHandler>().getHealthPercentage() * 100f >= value;
    }

    public override string getDescription()
    {
        return string.Format(Localizer.text("STAR_CONDITION_HEALTH"), value);
    }
}
