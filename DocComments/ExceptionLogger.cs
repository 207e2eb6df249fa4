using System;
using TalreLio.Core.ExceptionHandling;

namespace DocComments
{
    /// <summary>
    /// Stands for UnhandledExceptionManager.LogExceptionHandler(message, exception).
    /// </summary>
    internal static class ExceptionLogger
    {
        public static void Log(string message, Exception exception)
        {
            UnhandledExceptionManager.LogExceptionHandler(message, exception);
        }
    }
}
