namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: joining three strings.
    /// </summary>
    internal static class DefaultHolder17
    {
        public static string Run(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }

        public static string Concat(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }
    }
}
