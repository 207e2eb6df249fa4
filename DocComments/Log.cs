namespace DocComments
{
    /// <summary>
    /// The package's error log as the option pages write to it: a formatted message to the
    /// LoggingService's error category.
    /// </summary>
    internal static class Log
    {
        public static void Error(string format, params object[] args)
        {
            LoggingService.LogError(string.Format(format, args), null);
        }
    }
}
