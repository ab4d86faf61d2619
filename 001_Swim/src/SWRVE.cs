using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's analytics and remote config (Swrve). Remote-config resources are read from
/// Resources/SwrveResources.json, an object of resources, each an object of attributes:
/// {"LiveEvents": {"EventsToHide": "HORDE,COOP"}}. An attribute's value is a string, a number or
/// a bool; an array attribute is a JSON array or a comma-separated string. A resource or attribute
/// the file lacks answers the caller's default. Events, purchases and user attributes are kept in
/// memory (SentItems) and logged; nothing is sent.
/// </summary>
public static class SWRVE
{
    private const string ResourcesFileName = "SwrveResources.json";

    private static List<string> sentItems = new List<string>();

    private static string loadedFile;
    private static DateTime loadedFileTime;
    private static Dictionary<string, Dictionary<string, JsonElement>> resources = new Dictionary<string, Dictionary<string, JsonElement>>();

    /// <summary>
    /// What would have been sent, oldest first, e.g. "event mission.end {result=fail}".
    /// </summary>
    public static IList<string> SentItems
    {
        get { return sentItems.AsReadOnly(); }
    }

    /// <summary>
    /// Builds the parameters of an event.
    /// </summary>
    public class EventBuilder
    {
        private List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public void AddParam(string name, object value)
        {
            parameters.Add(new KeyValuePair<string, string>(name, Convert.ToString(value, CultureInfo.InvariantCulture)));
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("{");
            for (int i = 0; i < parameters.Count; i++)
            {
                if (i > 0)
                {
                    text.Append(", ");
                }
                text.Append(parameters[i].Key).Append('=').Append(parameters[i].Value);
            }
            return text.Append('}').ToString();
        }
    }

    public static T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
    {
        JsonElement value;
        if (!tryGetAttribute(resourceId, attributeName, out value))
        {
            return defaultValue;
        }
        T result;
        if (!tryConvert(elementText(value), out result))
        {
            Debug.LogWarning("SWRVE: " + resourceId + "." + attributeName + " is no " + typeof(T).Name);
            return defaultValue;
        }
        return result;
    }

    /// <summary>
    /// The value of the attribute for the store platform the game runs on. This build runs on no
    /// store platform, so it is the attribute's one value.
    /// </summary>
    public static T GetPlatformSpecificResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
    {
        return GetResourceAttribute(resourceId, attributeName, defaultValue);
    }

    public static T[] GetResourceAttributeArray<T>(string resourceId, string attributeName, T[] defaultValue)
    {
        JsonElement value;
        if (!tryGetAttribute(resourceId, attributeName, out value))
        {
            return defaultValue;
        }

        List<string> items = new List<string>();
        if (value.ValueKind == JsonValueKind.Array)
        {
            foreach (JsonElement item in value.EnumerateArray())
            {
                items.Add(elementText(item));
            }
        }
        else
        {
            foreach (string part in elementText(value).Split(','))
            {
                items.Add(part.Trim());
            }
        }

        T[] result = new T[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            if (!tryConvert(items[i], out result[i]))
            {
                Debug.LogWarning("SWRVE: " + resourceId + "." + attributeName + " is no array of " + typeof(T).Name);
                return defaultValue;
            }
        }
        return result;
    }

    public static void SendEvent(string eventName, EventBuilder parameters = null)
    {
        record("event " + eventName + (parameters != null ? " " + parameters : string.Empty));
    }

    public static void SendPurchase(string item, string currency, int cost, int quantity)
    {
        record("purchase " + item + " " + cost + " " + currency + " x" + quantity);
    }

    public static void SendUserAttributes(bool forceSend = false)
    {
        record("userAttributes" + (forceSend ? " forced" : string.Empty) + userPropertiesBuilder.takeChanged());
    }

    /// <summary>
    /// User properties for the next SendUserAttributes: a property is sent only when its value
    /// differs from the one last sent.
    /// </summary>
    public class UserPropertiesBuilder
    {
        private Dictionary<string, string> sentValues = new Dictionary<string, string>();
        private List<KeyValuePair<string, string>> changed = new List<KeyValuePair<string, string>>();

        public void SetUserPropertiesToSendIfChanged(string name, object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            string sent;
            changed.RemoveAll(x => x.Key == name);
            if (!sentValues.TryGetValue(name, out sent) || sent != text)
            {
                changed.Add(new KeyValuePair<string, string>(name, text));
            }
        }

        // The changed properties as " {name=value, ...}", now counted as sent; empty when none changed.
        internal string takeChanged()
        {
            if (changed.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder text = new StringBuilder(" {");
            for (int i = 0; i < changed.Count; i++)
            {
                text.Append(i > 0 ? ", " : string.Empty).Append(changed[i].Key).Append('=').Append(changed[i].Value);
                sentValues[changed[i].Key] = changed[i].Value;
            }
            changed.Clear();
            return text.Append('}').ToString();
        }
    }

    public static UserPropertiesBuilder userPropertiesBuilder = new UserPropertiesBuilder();

    /// <summary>
    /// A store purchase: quantity, product, local price and currency, the store's receipt data,
    /// signature and transaction id, and what the purchase gave.
    /// </summary>
    public static void SendIAPEvent(int quantity, string productId, float localPrice, string currency, string receipt,
                                    string signature, string transactionId, IapRewards rewards)
    {
        record("iap " + productId + " x" + quantity + " " + localPrice.ToString(CultureInfo.InvariantCulture) + " " + currency
               + " transaction=" + transactionId + " rewards=" + rewards);
    }

    private static void record(string item)
    {
        sentItems.Add(item);
        Debug.Log("SWRVE: " + item);
    }

    private static bool tryGetAttribute(string resourceId, string attributeName, out JsonElement value)
    {
        value = default(JsonElement);
        loadResources();
        Dictionary<string, JsonElement> attributes;
        if (resourceId == null || attributeName == null || !resources.TryGetValue(resourceId, out attributes))
        {
            return false;
        }
        return attributes.TryGetValue(attributeName, out value) && value.ValueKind != JsonValueKind.Null;
    }

    // Reads the file again when it (or the resources folder) changed since the last read.
    private static void loadResources()
    {
        string file = Path.Combine(EngineHost.ResourcesPath, ResourcesFileName);
        DateTime fileTime = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
        if (file == loadedFile && fileTime == loadedFileTime)
        {
            return;
        }
        loadedFile = file;
        loadedFileTime = fileTime;
        resources = new Dictionary<string, Dictionary<string, JsonElement>>();
        if (fileTime == DateTime.MinValue)
        {
            return;
        }

        try
        {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true }))
            {
                foreach (JsonProperty resource in document.RootElement.EnumerateObject())
                {
                    Dictionary<string, JsonElement> attributes = new Dictionary<string, JsonElement>();
                    if (resource.Value.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty attribute in resource.Value.EnumerateObject())
                        {
                            attributes[attribute.Name] = attribute.Value.Clone();
                        }
                    }
                    resources[resource.Name] = attributes;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("SWRVE: " + file + " could not be read: " + e.Message);
        }
    }

    private static string elementText(JsonElement value)
    {
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
    }

    // A string stays as it is; a number or bool is read from its text (invariant culture).
    private static bool tryConvert<T>(string text, out T result)
    {
        result = default(T);
        try
        {
            result = (T)Convert.ChangeType(typeof(T) == typeof(string) ? text : text.Trim(), typeof(T), CultureInfo.InvariantCulture);
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
        catch (InvalidCastException)
        {
            return false;
        }
        catch (OverflowException)
        {
            return false;
        }
    }
}
