namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StringLength
    {
        public static int Invoke(string text)
        {
            return text.Length;
        }
    }
}
