namespace DocComments
{
    /// <summary>
    /// Stands for text.Contains(value).
    /// </summary>
    internal static class InstanceHolder0092
    {
        public static bool Call(string text, string value)
        {
            return text.Contains(value);
        }
    }
}
