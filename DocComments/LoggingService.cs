using System;
using System.Diagnostics;
using System.IO;
using TalreLio.GhostDoc;

namespace DocComments
{
    /// <summary>
    /// The package's log: entries go to the trace (the debugger's output, DebugView) once the log
    /// is initialized; also where the package keeps its configuration file.
    /// </summary>
    internal static class LoggingService
    {
        public static bool LogInitialized { get; set; }

        public static LoggingTarget LoggingTarget { get; set; }

        public static void LogInfo(string message)
        {
            Write("Information", message);
        }

        public static void LogError(string message, Exception exception)
        {
            Write("Error", message + (exception == null ? string.Empty : " " + exception));
        }

        public static void LogStackTrace()
        {
            Write("Information", new StackTrace(1).ToString());
        }

        /// <summary>
        /// The package's configuration file (Configuration.gdc) in the user's application folder.
        /// </summary>
        public static string GetGhostDocConfigurationFolderPath()
        {
            return Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, RuleConfigurationFile.RuleConfigurationFileName);
        }

        private static void Write(string category, string message)
        {
            if (LogInitialized)
            {
                Trace.WriteLine(message, category);
            }
        }
    }
}
