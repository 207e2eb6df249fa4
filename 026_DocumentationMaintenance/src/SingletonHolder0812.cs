namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Trim().
    /// </summary>
    internal static class SingletonHolder0812
    {
        public static string Trim(string text)
        {
            return text.Trim();
        }
    }
}
