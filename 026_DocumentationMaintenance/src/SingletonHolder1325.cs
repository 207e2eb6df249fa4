namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for char.IsLetterOrDigit(c).
    /// </summary>
    internal static class SingletonHolder1325
    {
        public static bool IsLetterOrDigit(char c)
        {
            return char.IsLetterOrDigit(c);
        }
    }
}
