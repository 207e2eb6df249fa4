namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Replace(oldChar, newChar).
    /// </summary>
    internal static class CharReplacer
    {
        public static string Replace(string text, char oldChar, char newChar)
        {
            return text.Replace(oldChar, newChar);
        }
    }
}
