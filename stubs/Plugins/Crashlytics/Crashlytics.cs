// Stand-in for Fabric's Crashlytics Unity API (Fabric.Crashlytics), written from this project's calls.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    /// <summary>Crash-report breadcrumbs and keys: kept in memory and logged; nothing is sent.</summary>
    public static class Crashlytics
    {
        private static readonly List<string> logLines = new List<string>();
        private static readonly Dictionary<string, string> keys = new Dictionary<string, string>();
        private static string userIdentifier;
        private static string userName;

        public static void Log(string message)
        {
            logLines.Add(message);
            Debug.Log("[Crashlytics] " + message);
        }

        public static void SetKeyValue(string key, string value)
        {
            keys[key] = value;
            Debug.Log("[Crashlytics] " + key + " = " + value);
        }

        public static void SetUserIdentifier(string identifier)
        {
            userIdentifier = identifier;
            Debug.Log("[Crashlytics] user identifier " + identifier);
        }

        public static void SetUserName(string name)
        {
            userName = name;
            Debug.Log("[Crashlytics] user name " + name);
        }
    }
}
