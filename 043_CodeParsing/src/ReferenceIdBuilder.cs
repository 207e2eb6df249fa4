namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: joining two strings.
    /// </summary>
    internal static class ReferenceIdBuilder
    {
        public static string Run(string first, string second)
        {
            return string.Concat(first, second);
        }

        public static string Concat(string first, string second)
        {
            return string.Concat(first, second);
        }

        public static string Call(string first, string second)
        {
            return string.Concat(first, second);
        }
    }
}
