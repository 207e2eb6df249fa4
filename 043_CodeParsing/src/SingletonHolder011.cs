namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the hash code of a string.
    /// </summary>
    internal static class SingletonHolder011
    {
        public static int Invoke(string text)
        {
            return text.GetHashCode();
        }
    }
}
