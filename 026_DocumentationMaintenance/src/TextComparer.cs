namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Compare(first, second).
    /// </summary>
    internal static class TextComparer
    {
        public static int Compare(string first, string second)
        {
            return string.Compare(first, second);
        }
    }
}
