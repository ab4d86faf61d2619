/// <summary>A mission's star: completed within value seconds of play.</summary>
public class StarConditionTime : StarConditionScript
{
    public override bool getIsSuccess()
    {
        return GameData.Instance.getSessionLength() <= value;
    }

    public override string getDescription()
    {
        return string.Format(Localizer.text("STAR_CONDITION_TIME"), value);
    }
}
