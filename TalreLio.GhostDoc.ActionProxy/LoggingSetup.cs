using System;
using System.Globalization;

namespace TalreLio.GhostDoc.ActionProxy
{
    /// <summary>
    /// The action proxy's log: once enabled, entries go to the engine's log (the trace listeners).
    /// </summary>
    internal static class LoggingSetup
    {
        public static bool Enabled { get; set; }

        public static void WriteError(string message, Exception ex)
        {
            if (Enabled)
            {
                Logging.WriteError(message, ex);
            }
        }

        public static void WriteInformation(string message)
        {
            if (Enabled)
            {
                Logging.WriteInformation(message);
            }
        }

        public static void WriteInformation(string format, params object[] args)
        {
            WriteInformation(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
