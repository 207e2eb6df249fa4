namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.EndsWith(value).
    /// </summary>
    internal static class SingletonHolder1205
    {
        public static bool EndsWith(string text, string value)
        {
            return text.EndsWith(value);
        }
    }
}
