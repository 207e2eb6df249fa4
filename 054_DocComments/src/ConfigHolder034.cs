namespace DocComments
{
    /// <summary>
    /// Stands for text.IndexOf(value).
    /// </summary>
    internal static class ConfigHolder034
    {
        public static int Invoke(string text, char value)
        {
            return text.IndexOf(value);
        }

        public static int Call(string text, char value)
        {
            return text.IndexOf(value);
        }
    }
}
