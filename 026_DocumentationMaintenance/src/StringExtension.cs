namespace DocumentationMaintenance
{
    /// <summary>
    /// String helpers of the help build.
    /// </summary>
    internal static class StringExtension
    {
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }
}
