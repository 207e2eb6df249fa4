using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for the core's log: UnhandledExceptionManager.LogHandler(message).
    /// </summary>
    internal static class SelfInstanceHolder003
    {
        public static void Log(string message)
        {
            UnhandledExceptionManager.LogHandler(message);
        }

        public static void TraceDebug(string format, object[] args)
        {
            UnhandledExceptionManager.LogHandler(string.Format(format, args));
        }

        public static void Trace(string format, object[] args)
        {
            UnhandledExceptionManager.LogHandler(string.Format(format, args));
        }
    }
}
