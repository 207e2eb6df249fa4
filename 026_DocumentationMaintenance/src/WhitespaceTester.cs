namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for char.IsWhiteSpace(c).
    /// </summary>
    internal static class WhitespaceTester
    {
        public static bool IsWhiteSpace(char c)
        {
            return char.IsWhiteSpace(c);
        }
    }
}
