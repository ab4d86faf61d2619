/*
 * Thin wrappers that pass keys, log text and user details to Fabric Crashlytics, converting values
 * to strings first.
 */
using System.Linq;
using Fabric.Crashlytics;

public static class CrashlyticsHelper
{
    public static void SetKeyValue<T>(string key, T value)
    {
        Crashlytics.SetKeyValue(key, value.ToString());
        
    }

    public static void Log(params object[] messageParams)
    {
        // Null arguments become empty strings, so Log("hp", null, 5) sends "hp  5" with two
        // spaces.
        var selection = messageParams
            .Select(x => (x ?? string.Empty)
                .ToString())
                .ToArray()
            ;
        var message = string.Join(" ", selection);
        Crashlytics.Log(message);
    }

    public static void SetUserIdentifier(string id)
    {
        Crashlytics.SetUserIdentifier(id);
    }

    public static void SetUserName(string name)
    {
        Crashlytics.SetUserName(name);
    }
}
