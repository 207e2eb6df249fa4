namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: whether a string is null or empty.
    /// </summary>
    internal static class DefaultHolder16
    {
        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
