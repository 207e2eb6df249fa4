using System;

namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: splitting a string.
    /// </summary>
    internal static class TextSplitter
    {
        public static string[] Split(string text, string[] separators, StringSplitOptions options)
        {
            return text.Split(separators, options);
        }
    }
}
