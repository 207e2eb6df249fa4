namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StringSplitter
    {
        public static string[] Invoke(string text, char[] separators)
        {
            return text.Split(separators);
        }
    }
}
