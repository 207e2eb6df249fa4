namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: joining the text of values.
    /// </summary>
    internal static class SingletonHolder038
    {
        public static string Concat(object[] values)
        {
            return string.Concat(values);
        }
    }
}
