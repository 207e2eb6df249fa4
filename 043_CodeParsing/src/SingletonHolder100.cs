namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: the text of a number.
    /// </summary>
    internal static class SingletonHolder100
    {
        public static string Run(ref int value)
        {
            return value.ToString();
        }

        public static string Invoke(ref int value)
        {
            return value.ToString();
        }
    }
}
