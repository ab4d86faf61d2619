using System.Globalization;

/// <summary>
/// Helpers that console commands use to read their argument text.
/// </summary>
public static class ConsoleManager
{
    /// <summary>
    /// The first word of args as a whole number, or -1 when there is none or it is not a number
    /// (commands ignore negative values).
    /// </summary>
    public static int getIntFromArgs(string args)
    {
        string word = firstWord(args);
        int value;
        if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return -1;
    }

    /// <summary>
    /// Sets value from the first word of args: "true"/"1"/"on" or "false"/"0"/"off" (any case).
    /// Any other text leaves value unchanged.
    /// </summary>
    public static void getBoolFromArgs(string args, ref bool value)
    {
        string word = firstWord(args).ToLowerInvariant();
        if (word == "true" || word == "1" || word == "on")
        {
            value = true;
        }
        else if (word == "false" || word == "0" || word == "off")
        {
            value = false;
        }
    }

    private static string firstWord(string args)
    {
        if (args == null)
        {
            return string.Empty;
        }
        string trimmed = args.Trim();
        int separator = trimmed.IndexOfAny(new char[] { ' ', '\t' });
        return (separator >= 0) ? trimmed.Substring(0, separator) : trimmed;
    }
}
