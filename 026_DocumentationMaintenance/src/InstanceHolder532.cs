namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for text.StartsWith(value).
    /// </summary>
    internal static class InstanceHolder532
    {
        public static bool StartsWith(string text, string value)
        {
            return text.StartsWith(value);
        }
    }
}
