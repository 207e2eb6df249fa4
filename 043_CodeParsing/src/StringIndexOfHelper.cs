namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the first position of a character in a string.
    /// </summary>
    internal static class StringIndexOfHelper
    {
        public static int Invoke(string text, char value)
        {
            return text.IndexOf(value);
        }
    }
}
