using TalreLio.Core.ExceptionHandling;

namespace DocComments
{
    /// <summary>
    /// Stands for a log entry of the package (the format filled with its arguments).
    /// </summary>
    internal static class FjordHolder
    {
        public static void Call(string format, object[] args)
        {
            UnhandledExceptionManager.LogHandler(args == null || args.Length == 0 ? format : string.Format(format, args));
        }

        public static void Log(string format, object[] args)
        {
            UnhandledExceptionManager.LogHandler(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
