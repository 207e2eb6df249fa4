namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the interned copy of a name.
    /// </summary>
    internal static class LineTracker
    {
        public static string Join(string text)
        {
            return string.Intern(text);
        }
    }
}
