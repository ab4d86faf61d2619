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

    /// <summary>
    /// Whether the language data holds a text for the key; with no language data, none does.
    /// </summary>
    public bool hasLocalizationFor(string key)
    {
        return false;
    }
}
