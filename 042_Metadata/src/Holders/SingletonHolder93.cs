namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder93
    {
        public static char Invoke(string text, int index)
        {
            return text[index];
        }
    }
}
