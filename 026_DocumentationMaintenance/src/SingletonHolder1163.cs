namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.IndexOf(value).
    /// </summary>
    internal static class SingletonHolder1163
    {
        public static int IndexOfCharacter(string text, char value)
        {
            return text.IndexOf(value);
        }
    }
}
