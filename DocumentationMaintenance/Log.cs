using System;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the core's log: a message to UnhandledExceptionManager.LogHandler, an error with
    /// its exception to LogExceptionHandler.
    /// </summary>
    internal static class Log
    {
        public static void GhostDocInfo(string message)
        {
            UnhandledExceptionManager.LogHandler(message);
        }

        public static void GhostDocError(string message, Exception exception)
        {
            UnhandledExceptionManager.LogExceptionHandler(message, exception);
        }

        public static void Error(string message, Exception exception)
        {
            UnhandledExceptionManager.LogExceptionHandler(message, exception);
        }
    }
}
