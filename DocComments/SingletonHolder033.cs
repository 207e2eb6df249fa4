namespace DocComments
{
    /// <summary>
    /// Stands for text.Length.
    /// </summary>
    internal static class SingletonHolder033
    {
        public static int CallVirtual(string text)
        {
            return text.Length;
        }
    }
}
