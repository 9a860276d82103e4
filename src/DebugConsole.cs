/*
 * Forwards messages to Unity's log, with an optional bracketed tag such as "[LoadingLayer] 50%".
 */
using UnityEngine;

public static class DebugConsole
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void Log(string msg, string tag)
    {
        Debug.Log("[" + tag + "] " + msg);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }
}
