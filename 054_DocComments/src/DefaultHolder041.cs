using System;
using TalreLio.Core.ExceptionHandling;

namespace DocComments
{
    /// <summary>
    /// Stands for UnhandledExceptionManager.LogExceptionHandler(message, exception).
    /// </summary>
    internal static class DefaultHolder041
    {
        public static void Call(string message, Exception exception)
        {
            UnhandledExceptionManager.LogExceptionHandler(message, exception);
        }
    }
}
