namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Format(format, args).
    /// </summary>
    internal static class SingletonHolder0343
    {
        public static string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
