namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class StringEquality
    {
        public static bool Call(string first, string second)
        {
            return string.Equals(first, second);
        }

        public static bool Invoke(string first, string second)
        {
            return string.Equals(first, second);
        }
    }
}
