using UnityEngine;

/// <summary>
/// Log has an empty body and the Conditional attribute, so calls to it are compiled out unless
/// DEBUG_LOG is defined.
/// </summary>
public static class MyLog
{
    [System.Diagnostics.Conditional("DEBUG_LOG")]
    public static void Log(string message, Color color)
    {
    }
}
