namespace DocComments
{
    /// <summary>
    /// Stands for text.Trim().
    /// </summary>
    internal static class InstanceHolder0093
    {
        public static string Invoke(string text)
        {
            return text.Trim();
        }
    }
}
