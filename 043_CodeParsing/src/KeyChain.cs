namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: comparing two values.
    /// </summary>
    internal static class KeyChain
    {
        public static bool Invoke(object first, object second)
        {
            return object.Equals(first, second);
        }

        public static bool Matches(object first, object second)
        {
            return object.Equals(first, second);
        }
    }
}
