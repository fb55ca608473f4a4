/*
 * Static wrappers over UnityEngine.Debug. Both assert methods only log an error when the condition
 * is false; they neither throw nor stop execution.
 */
using UnityEngine;

/// <summary>
/// The game's logging: everything goes through UnityEngine.Debug.
/// </summary>
public static class DebugOut
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        Debug.LogError(message);
    }

    public static void Assert(bool condition)
    {
        if (!condition)
        {
            Debug.LogError("Assertion failed");
        }
    }

    public static void AssertErr(bool condition, string message)
    {
        if (!condition)
        {
            Debug.LogError("Assertion failed: " + message);
        }
    }
}
