namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Length.
    /// </summary>
    internal static class LumenMarker
    {
        public static int GetLength(string text)
        {
            return text.Length;
        }

        public static int CountChars(string text)
        {
            return text.Length;
        }
    }
}
