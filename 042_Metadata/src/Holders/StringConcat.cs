namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StringConcat
    {
        public static string Invoke(string[] parts)
        {
            return string.Concat(parts);
        }
    }
}
