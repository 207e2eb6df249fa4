namespace TalreLio.CodeItRight.PaserHelpers
{
    /// <summary>
    /// Stands for the plain calls its callers make: comparing a string and comparing a token kind.
    /// </summary>
    internal static class ComparisonHelpers
    {
        public static bool IsEqual(string first, string second)
        {
            return string.Equals(first, second);
        }

        public static bool IsClassModifierReservedWords(ref int tokenType, int value)
        {
            return tokenType == value;
        }
    }
}
