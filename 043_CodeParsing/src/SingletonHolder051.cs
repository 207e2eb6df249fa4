namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: comparing two strings.
    /// </summary>
    internal static class SingletonHolder051
    {
        public static bool Run(string first, string second)
        {
            return string.Equals(first, second);
        }

        public static bool AreEqual(string first, string second)
        {
            return string.Equals(first, second);
        }
    }
}
