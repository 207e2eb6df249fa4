using System;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Writes a caught exception with its context to the default log (the core's log).
    /// </summary>
    internal static class ExceptionHelper
    {
        public static void WriteToDefaultLog(string message, Exception exception)
        {
            UnhandledExceptionManager.LogExceptionHandler(message, exception);
        }

        /// <summary>
        /// The exception's message, as a dialog shows it.
        /// </summary>
        public static string ToMessage(this Exception exception)
        {
            return exception.Message;
        }
    }
}
