namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Replace(oldValue, newValue).
    /// </summary>
    internal static class StringReplacer
    {
        public static string Replace(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }
    }
}
