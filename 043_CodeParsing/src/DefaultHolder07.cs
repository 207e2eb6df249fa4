namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: comparing a token kind.
    /// </summary>
    internal static class DefaultHolder07
    {
        public static bool Matches(ref int tokenType, int value)
        {
            return tokenType == value;
        }
    }
}
