/*
 * Static entry point for SWIM log messages; Log takes one string.
 */
using UnityEngine;

public static class SWIMLogger
{
    private static string swimSessionFileName;

    public static void Log(string message)
    {
        
    }
}
