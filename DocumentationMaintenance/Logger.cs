using System;
using TalreLio.Core.ExceptionHandling;

/// <summary>
/// Stands for the core's log, for the package's files in both namespaces (DocumentationMaintenance
/// and 039's Singletons): a message to UnhandledExceptionManager.LogHandler, an error with its
/// exception to LogExceptionHandler.
/// </summary>
internal static class Logger
{
    public static void LogError(string message, Exception exception)
    {
        UnhandledExceptionManager.LogExceptionHandler(message, exception);
    }

    public static void LogInfo(string message)
    {
        UnhandledExceptionManager.LogHandler(message);
    }

    public static void Write(string format, params object[] args)
    {
        UnhandledExceptionManager.LogHandler(args.Length == 0 ? format : string.Format(format, args));
    }
}
