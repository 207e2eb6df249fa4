using System;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for UnhandledExceptionManager.LogExceptionHandler(message, exception).
    /// </summary>
    internal static class SingletonHolder1184
    {
        public static void LogError(string message, Exception exception)
        {
            UnhandledExceptionManager.LogExceptionHandler(message, exception);
        }
    }
}
