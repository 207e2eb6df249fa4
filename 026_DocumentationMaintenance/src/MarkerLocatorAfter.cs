namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.IndexOf(value).
    /// </summary>
    internal static class MarkerLocatorAfter
    {
        public static int IndexOf(string text, string value)
        {
            return text.IndexOf(value);
        }
    }
}
