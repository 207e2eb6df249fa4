using System;

namespace TalreLio.GhostDoc.Platform
{
    /// <summary>
    /// The log as the screens name it under Platform (the growl balloons); it writes through the
    /// documentation engine's log, TalreLio.GhostDoc.Logging.
    /// </summary>
    public static class Logging
    {
        public static void WriteError(string message, Exception ex)
        {
            TalreLio.GhostDoc.Logging.WriteError(message, ex);
        }
    }
}
