namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text[index].
    /// </summary>
    internal static class CharAtReader
    {
        public static char GetChar(string text, int index)
        {
            return text[index];
        }

        public static char Invoke(string text, int index)
        {
            return text[index];
        }
    }
}
