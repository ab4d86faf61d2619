/// <summary>
/// Texts by key. The game ships no language data, so a key stands for its own text.
/// </summary>
public class Localizer
{
    private static Localizer instance;

    public static Localizer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Localizer();
            }
            return instance;
        }
    }

    public static string text(string key)
    {
        return Instance.getLocalizedText(key);
    }

    public string getLocalizedText(string key)
    {
        return key;
    }
}
