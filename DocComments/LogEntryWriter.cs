using TalreLio.Core.ExceptionHandling;

namespace DocComments
{
    /// <summary>
    /// Stands for a log entry of the package (the format filled with its arguments).
    /// </summary>
    internal static class LogEntryWriter
    {
        public static void Write(string format, object[] args)
        {
            UnhandledExceptionManager.LogHandler(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
