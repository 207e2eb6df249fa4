using System;
using System.Diagnostics;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The package's log: once enabled, entries go to the trace (the debugger's output).
    /// </summary>
    internal static class LoggingService
    {
        public static bool Enabled { get; set; }

        public static LoggingTarget Target { get; set; }

        public static void Info(string message)
        {
            Write("Information", message);
        }

        public static void Error(string message)
        {
            Write("Error", message);
        }

        public static void Error(string message, Exception exception)
        {
            Write("Error", message + " " + exception);
        }

        private static void Write(string category, string message)
        {
            if (Enabled)
            {
                Trace.WriteLine(message, category);
            }
        }
    }
}
