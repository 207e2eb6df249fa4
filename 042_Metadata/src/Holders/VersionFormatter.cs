namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class VersionFormatter
    {
        public static string Invoke(object value)
        {
            return value.ToString();
        }
    }
}
