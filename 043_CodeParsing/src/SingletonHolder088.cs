namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the length of a string.
    /// </summary>
    internal static class SingletonHolder088
    {
        public static int Invoke(string text)
        {
            return text.Length;
        }
    }
}
