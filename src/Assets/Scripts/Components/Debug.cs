/*
 * Stands in for UnityEngine.Debug wherever code writes plain Debug, because a class in the global
 * namespace is found before types imported by using UnityEngine. The logging and drawing methods
 * carry Conditional("ENABLE_LOG"), so unless that symbol is defined the compiler drops each call
 * together with its argument expressions, such as string concatenations. When the symbol is
 * defined the calls remain but reach empty bodies.
 */
using UnityEngine;
using System.Security.Permissions;
using System.Diagnostics;

public class Debug
{
    /// <summary>
    /// Passes straight through to UnityEngine.Debug, so reading and setting the console state still
    /// works in builds without ENABLE_LOG.
    /// </summary>
    public static bool developerConsoleVisible
    {
        get
        {
            return UnityEngine.Debug.developerConsoleVisible;
        }
        set
        {
            UnityEngine.Debug.developerConsoleVisible = value;
        }
    }
    /// <summary>
    /// Read-only pass-through with no Conditional attribute, so it can be read in every build.
    /// </summary>
    public static bool isDebugBuild
    {
        get
        {
            return UnityEngine.Debug.isDebugBuild;
        }
    }

    [Conditional("ENABLE_LOG")]
    public static void Break()
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void ClearDeveloperConsole()
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DebugBreak()
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawLine(Vector3 start, Vector3 end)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawRay(Vector3 start, Vector3 dir)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
    {

    }
    [Conditional("ENABLE_LOG")]
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
    {

    }
    /// <summary>
    /// The LogError and LogWarning calls in the XML extension helpers bind here, so they produce no
    /// output even when ENABLE_LOG is defined.
    /// </summary>
    [Conditional("ENABLE_LOG")]
    public static void Log(object message)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void Log(object message, Object context)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void LogError(object message)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void LogError(object message, Object context)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void LogException(System.Exception exception)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void LogException(System.Exception exception, Object context)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void LogWarning(object message)
    {
    }
    [Conditional("ENABLE_LOG")]
    public static void LogWarning(object message, Object context)
    {
    }
}
