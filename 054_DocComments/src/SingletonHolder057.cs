namespace DocComments
{
    /// <summary>
    /// Stands for string.Concat(text): the text, empty for null.
    /// </summary>
    internal static class SingletonHolder057
    {
        public static string Call(string text)
        {
            return string.Concat(text);
        }
    }
}
