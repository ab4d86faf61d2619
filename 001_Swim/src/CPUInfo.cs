/*
 * Detects the CPU core count and peak clock once and caches them in one shared InfoData. The first
 * read of Info passes that same object to Utils.SequencedTrials twice, first with the Linux sysfs
 * readers and then with Unity's SystemInfo readers, each returning whether it produced a value.
 * Count detection must run first because the sysfs frequency reader loops over CPUCount.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class CPUInfo
{
    private static InfoData info = null;

    public static InfoData Info
    {
        get
        {
            if (info == null)
            {
                info = new InfoData();
                // Count
                Utils.SequencedTrials(info,
                                      GetCPUCountAndroidSpecific,
                                      GetCPUCountUnity);
                // Freq
                Utils.SequencedTrials(info,
                                      GetCPUFreqAndroidSpecific,
                                      GetCPUFreqUnity);
            }
            return info;
        }
    }

    public class InfoData
    {
        public int CPUCount;

        ///<summary> Hz </summary>
        public long CPUFreqHz;
    }

    public static void PrintCPUInfo()
    {
        // Reading Info here only forces the lazy detection.
        var x = Info;
    }

    private static bool GetCPUCountAndroidSpecific(InfoData info)
    {
        string[] fullSysPaths = Directory.GetDirectories("/sys/devices/system/cpu");
        string[] names = fullSysPaths.Select(path => Path.GetFileNameWithoutExtension(path)).ToArray();
        string[] cpuNames = names
            .Where(x => x.ToLower().StartsWith("cpu"))
            .ToArray()
            ;
        // Counts only directory names made of "cpu" followed by an integer: cpu0 and cpu7 count,
        // while cpufreq and cpuidle fail the parse. A count of zero returns false.
        int ct = 0;
        for (int i = 0; i < cpuNames.Length; i++)
        {
            string x = cpuNames[i];
            if (x.Length > 3)
            {
                string numPart = x.Substring(3);
                int parsedNum;
                if (int.TryParse(numPart, out parsedNum))
                    ct++;
            }
        }
        info.CPUCount = ct;
        return info.CPUCount > 0;
    }

    private static bool GetCPUCountUnity(InfoData info)
    {
        info.CPUCount = SystemInfo.processorCount;
        return true;
    }

    private static bool GetCPUFreqAndroidSpecific(InfoData info)
    {
        int maxFreq = 0;
        // Reads cpuinfo_max_freq, which Linux reports in kHz, and keeps the highest core's value.
        // Files that don't parse are skipped; if none parse, the result is 0 Hz and true is still
        // returned.
        for (int i = 0; i < info.CPUCount; i++)
        {
            var path = $"/sys/devices/system/cpu/cpu{i}/cpufreq/cpuinfo_max_freq";
            string raw = File.ReadAllText(path)
                .Trim()
                ;
            int parsed;
            if (int.TryParse(raw,out parsed))
            {
                maxFreq = Mathf.Max(maxFreq, parsed);
            }
        }
        // The long cast keeps the product from overflowing int: 2400000 kHz times 1000 is 2.4e9
        // Hz.
        info.CPUFreqHz = ((long)maxFreq) * 1000;
        return true;
    }

    private static bool GetCPUFreqUnity(InfoData info)
    {
        // processorFrequency is in MHz, so 2400 becomes 2400000000 Hz.
        info.CPUFreqHz = ((long)SystemInfo.processorFrequency) * 1000000;
        return true;
    }

}
