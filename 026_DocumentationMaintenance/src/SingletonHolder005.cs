namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Trim().
    /// </summary>
    internal static class SingletonHolder005
    {
        public static string Trim(string text)
        {
            return text.Trim();
        }

        public static string Normalize(string text)
        {
            return text.Trim();
        }

        public static string Invoke(string text)
        {
            return text.Trim();
        }
    }
}
