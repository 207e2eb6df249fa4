using System.Diagnostics;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Trace.TraceError(format, args).
    /// </summary>
    internal static class ErrorTracer
    {
        public static void TraceError(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public static void Report(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public static void ReportError(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }

        public static void Write(string format, params object[] args)
        {
            Trace.TraceError(format, args);
        }
    }
}
