namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class TextReplacer
    {
        public static string Invoke(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }
    }
}
