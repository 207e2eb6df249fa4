using TalreLio.Core.ExceptionHandling;

namespace DocComments
{
    /// <summary>
    /// Verbose log entries of the editing commands.
    /// </summary>
    internal static class EditPointUtil
    {
        public static void LogVerbose(string format, params object[] args)
        {
            UnhandledExceptionManager.LogHandler(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
