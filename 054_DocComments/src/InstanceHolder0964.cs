namespace DocComments
{
    /// <summary>
    /// Stands for text.Replace(oldValue, newValue).
    /// </summary>
    internal static class InstanceHolder0964
    {
        public static string Invoke(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }
    }
}
