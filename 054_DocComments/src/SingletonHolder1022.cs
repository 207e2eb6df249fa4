namespace DocComments
{
    /// <summary>
    /// Stands for string.Concat(a, b, c).
    /// </summary>
    internal static class SingletonHolder1022
    {
        public static string Call(string a, string b, string c)
        {
            return string.Concat(a, b, c);
        }
    }
}
