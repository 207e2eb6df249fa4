namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class TextTrimmer
    {
        public static string Invoke(string text, char[] trimChars)
        {
            return text.Trim(trimChars);
        }
    }
}
