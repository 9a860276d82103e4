// Stand-in for the Bugly crash-reporting SDK (not available here): records its settings and logs
// unhandled exceptions to standard error.
using System;

public static class BuglyAgent
{
    public static bool DebugMode { get; private set; }
    public static bool ExceptionHandlerEnabled { get; private set; }

    public static void ConfigDebugMode(bool enable)
    {
        DebugMode = enable;
    }

    /// <summary>Subscribes once to unhandled exceptions of the app domain.</summary>
    public static void EnableExceptionHandler()
    {
        if (ExceptionHandlerEnabled)
        {
            return;
        }
        ExceptionHandlerEnabled = true;
        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            Console.Error.WriteLine("BuglyAgent: unhandled exception: " + e.ExceptionObject);
    }
}
