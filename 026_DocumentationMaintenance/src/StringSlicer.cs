namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Substring(start, length).
    /// </summary>
    internal static class StringSlicer
    {
        public static string Slice(string text, int start, int length)
        {
            return text.Substring(start, length);
        }
    }
}
