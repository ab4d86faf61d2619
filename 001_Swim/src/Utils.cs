using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// Helpers shared by the game. Timestamps are whole seconds since 1970-01-01 UTC.
/// </summary>
public static class Utils
{
    public static long getSystemTimestamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// The player's clock: the system time shifted by the device's time zone, so whole days of it
    /// turn at the player's midnight.
    /// </summary>
    public static long getPlayerTimestamp()
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        return now.ToUnixTimeSeconds() + (long)TimeZoneInfo.Local.GetUtcOffset(now).TotalSeconds;
    }

    public static DateTime getDateTimeFromTimestamp(long timestamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
    }

    /// <summary>
    /// A duration as days, hours, minutes and seconds from its largest non-zero part, e.g. 90061
    /// gives "1d 1h 1m 1s" and 125 gives "2m 5s". A negative duration counts as 0.
    /// </summary>
    public static string timeInSecondsToDHMS(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long[] parts = { seconds / 86400, (seconds % 86400) / 3600, (seconds % 3600) / 60, seconds % 60 };
        string[] units = { "d", "h", "m", "s" };

        StringBuilder text = new StringBuilder();
        for (int i = 0; i < parts.Length; i++)
        {
            if (text.Length == 0 && parts[i] == 0 && i < parts.Length - 1)
            {
                continue;
            }
            if (text.Length > 0)
            {
                text.Append(' ');
            }
            text.Append(parts[i]).Append(units[i]);
        }
        return text.ToString();
    }

    /// <summary>
    /// As timeInSecondsToDHMS(seconds), with at most maxParts parts from the largest shown, e.g.
    /// 90061 with 2 parts gives "1d 1h". With skipZeroParts, parts that are 0 after the first are
    /// left out ("1d 5s" rather than "1d 0h 0m 5s").
    /// </summary>
    public static string timeInSecondsToDHMS(long seconds, int maxParts, bool skipZeroParts)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        long[] parts = { seconds / 86400, (seconds % 86400) / 3600, (seconds % 3600) / 60, seconds % 60 };
        string[] units = { "d", "h", "m", "s" };

        StringBuilder text = new StringBuilder();
        int shown = 0;
        bool started = false;
        for (int i = 0; i < parts.Length && shown < maxParts; i++)
        {
            if (!started && parts[i] == 0 && i < parts.Length - 1)
            {
                continue;
            }
            if (started && skipZeroParts && parts[i] == 0)
            {
                continue;
            }
            if (text.Length > 0)
            {
                text.Append(' ');
            }
            text.Append(parts[i]).Append(units[i]);
            started = true;
            shown++;
        }
        return text.ToString();
    }

    /// <summary>
    /// A countdown as hours, minutes and seconds, e.g. 82800 gives "23:00:00" and 3725 gives
    /// "01:02:05". A negative duration counts as 0.
    /// </summary>
    public static string timeInSecondsToHMS(long seconds)
    {
        return timeInSecondsToHMS(seconds, true);
    }

    /// <summary>
    /// As timeInSecondsToHMS(seconds); without padHours the hours have no leading zero ("1:02:05").
    /// </summary>
    public static string timeInSecondsToHMS(long seconds, bool padHours)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return (seconds / 3600).ToString(padHours ? "00" : "0") + ":" + ((seconds % 3600) / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// The seconds part (0 to 59) of a duration in seconds, as a clock's seconds hand shows it.
    /// </summary>
    public static int secondsPartofHMS(long seconds)
    {
        return (int)(seconds % 60);
    }

    /// <summary>
    /// A tap that moves a few pixels is still a tap: the event system's drag threshold is set to
    /// half a centimetre of the screen (when the screen's density is known).
    /// </summary>
    public static void FixTapSwipeProblem()
    {
        if (EventSystem.current != null && Screen.dpi > 0f)
        {
            EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);
        }
    }

    /// <summary>
    /// The whole numbers of a comma-separated list, e.g. "10, 20,30" gives 10, 20 and 30; parts that
    /// are no whole number are left out.
    /// </summary>
    public static int[] getArrayOfIntsFromString(string values)
    {
        List<int> numbers = new List<int>();
        if (!string.IsNullOrEmpty(values))
        {
            foreach (string part in values.Split(','))
            {
                int number;
                if (int.TryParse(part.Trim(), out number))
                {
                    numbers.Add(number);
                }
            }
        }
        return numbers.ToArray();
    }

    /// <summary>
    /// Points of a flat circle around center (in the XZ plane, at center's height), for a line
    /// renderer: segments + 1 points, the last one closing the circle on the first.
    /// </summary>
    public static Vector3[] getCirclePoints(Vector3 center, float radius, int segments)
    {
        Vector3[] points = new Vector3[segments + 1];
        for (int i = 0; i <= segments; i++)
        {
            float angle = 2f * Mathf.PI * (i % segments) / segments;
            points[i] = new Vector3(center.x + Mathf.Cos(angle) * radius, center.y, center.z + Mathf.Sin(angle) * radius);
        }
        return points;
    }

    public static bool isHealthTypeInArray(HealthType type, HealthType[] types)
    {
        if (types == null)
        {
            return false;
        }
        return Array.IndexOf(types, type) >= 0;
    }

    /// <summary>
    /// A random whole number from 0 to max - 1, from the engine's generator.
    /// </summary>
    public static int random(int max)
    {
        return UnityEngine.Random.Range(0, max);
    }

    public static void setRandomSeed(uint seed)
    {
        UnityEngine.Random.InitState(unchecked((int)seed));
    }

    /// <summary>
    /// A 2D (not positioned) audio source on the given object, set to the clip, mixer group and
    /// looping; it does not start playing.
    /// </summary>
    public static AudioSource add2DAudioSource(GameObject target, AudioMixerGroup group, AudioClip clip, bool loop)
    {
        AudioSource source = target.AddComponent<AudioSource>();
        source.clip = clip;
        source.outputAudioMixerGroup = group;
        source.loop = loop;
        return source;
    }

    /// <summary>
    /// Quits the game at once: every object is told the application quits.
    /// </summary>
    public static void ForceQuit()
    {
        Debug.Log("Utils.ForceQuit: the game quits");
        Application.Quit();
    }

    /// <summary>
    /// Tries each way in turn on the same target until one succeeds; a way that throws (e.g. a
    /// system file this device lacks) has failed and the next is tried. False when none succeeds.
    /// </summary>
    public static bool SequencedTrials<T>(T target, params Func<T, bool>[] trials)
    {
        foreach (Func<T, bool> trial in trials)
        {
            try
            {
                if (trial(target))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.Log("Utils.SequencedTrials: " + trial.Method.Name + " failed: " + e.Message);
            }
        }
        return false;
    }
}
