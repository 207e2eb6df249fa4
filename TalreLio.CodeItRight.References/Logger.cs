using System;
using System.IO;

namespace TalreLio.References
{
    /// <summary>
    /// Appends RemoteLoader's messages to the log file the caller passes in (nothing without a path).
    /// </summary>
    internal static class Logger
    {
        public static void WriteLine(string logFilePath, string message)
        {
            if (!String.IsNullOrEmpty(logFilePath))
            {
                File.AppendAllText(logFilePath, message + Environment.NewLine);
            }
        }

        public static void WriteLine(string logFilePath, Exception ex)
        {
            WriteLine(logFilePath, ex.ToString());
        }
    }
}
