namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.IndexOf(value).
    /// </summary>
    internal static class CharIndexFinder
    {
        public static int IndexOfChar(string text, char value)
        {
            return text.IndexOf(value);
        }
    }
}
