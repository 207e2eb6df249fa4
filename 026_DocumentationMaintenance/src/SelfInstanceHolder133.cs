using System;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for exception.StackTrace.
    /// </summary>
    internal static class SelfInstanceHolder133
    {
        public static string GetStackTrace(Exception exception)
        {
            return exception.StackTrace;
        }
    }
}
