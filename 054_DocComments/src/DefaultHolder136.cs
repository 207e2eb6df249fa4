namespace DocComments
{
    /// <summary>
    /// Stands for string.IsNullOrEmpty(text).
    /// </summary>
    internal static class DefaultHolder136
    {
        public static bool InvokeStatic(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
