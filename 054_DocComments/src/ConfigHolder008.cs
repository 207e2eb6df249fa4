namespace DocComments
{
    /// <summary>
    /// Stands for text.Substring(startIndex, length).
    /// </summary>
    internal static class ConfigHolder008
    {
        public static string Invoke(string text, int startIndex, int length)
        {
            return text.Substring(startIndex, length);
        }

        public static string Call(string text, int startIndex, int length)
        {
            return text.Substring(startIndex, length);
        }

        public static string CallVirtual(string text, int startIndex, int length)
        {
            return text.Substring(startIndex, length);
        }
    }
}
