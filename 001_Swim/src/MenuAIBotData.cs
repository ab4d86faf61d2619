/// <summary>
/// Holds a menu bot's name, level and class type as plain fields.
/// </summary>
public class MenuAIBotData{
    public string botName;
    public int botLevel;
    public int botClassType;
}
