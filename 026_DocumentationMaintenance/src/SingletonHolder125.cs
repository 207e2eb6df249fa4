namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.Normalize().
    /// </summary>
    internal static class SingletonHolder125
    {
        public static string Normalize(string text)
        {
            return text.Normalize();
        }
    }
}
