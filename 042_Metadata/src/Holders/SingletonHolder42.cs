namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder42
    {
        public static int Invoke(string text, char value)
        {
            return text.IndexOf(value);
        }
    }
}
