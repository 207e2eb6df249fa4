namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Substring(start).
    /// </summary>
    internal static class SingletonHolder0873
    {
        public static string Tail(string text, int start)
        {
            return text.Substring(start);
        }
    }
}
