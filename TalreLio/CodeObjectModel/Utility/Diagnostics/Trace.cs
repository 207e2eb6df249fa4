using System;

namespace TalreLio.CodeObjectModel.Utility.Diagnostics
{
    /// <summary>
    /// Writes caught exceptions to the trace listeners.
    /// </summary>
    public static class Trace
    {
        public static void WriteException(string message, Exception exception)
        {
            System.Diagnostics.Trace.WriteLine(message + ": " + exception);
        }
    }
}
