/*
 * Wraps Unity logging in methods marked Conditional on LOG_ENABLE, so calls and their argument
 * expressions are dropped from builds that do not define it.
 */
using System.Diagnostics;

public static class DDebug
{
    [Conditional("LOG_ENABLE")]
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    [Conditional("LOG_ENABLE")]
    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    [Conditional("LOG_ENABLE")]
    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }
}
