namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder88
    {
        public static bool Call(string first, string second)
        {
            return string.Equals(first, second);
        }
    }
}
