namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: part of a string.
    /// </summary>
    internal static class StringRangeHelper
    {
        public static string Invoke(string text, int startIndex, int length)
        {
            return text.Substring(startIndex, length);
        }

        public static string Substring(string text, int startIndex, int length)
        {
            return text.Substring(startIndex, length);
        }
    }
}
