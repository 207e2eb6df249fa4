namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.IndexOf(value).
    /// </summary>
    internal static class StringIndexFinder
    {
        public static int IndexOf2(string text, string value)
        {
            return text.IndexOf(value);
        }
    }
}
