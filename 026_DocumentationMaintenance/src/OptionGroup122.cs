namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Format(format, args).
    /// </summary>
    internal static class OptionGroup122
    {
        public static string Format(string format, object[] args)
        {
            return string.Format(format, args);
        }
    }
}
