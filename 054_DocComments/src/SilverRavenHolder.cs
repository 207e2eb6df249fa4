namespace DocComments
{
    /// <summary>
    /// Stands for text.LastIndexOf(value).
    /// </summary>
    internal static class SilverRavenHolder
    {
        public static int CallVirtual(string text, char value)
        {
            return text.LastIndexOf(value);
        }
    }
}
