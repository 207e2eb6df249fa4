namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder89
    {
        public static string Concat(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }

        public static string Apply(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }

        public static string Call(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }
    }
}
