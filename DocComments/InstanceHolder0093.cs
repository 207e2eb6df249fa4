namespace DocComments
{
    /// <summary>
    /// Stands for text.Trim(); Encode stands for Uri.EscapeDataString(value), a missing value
    /// sent empty.
    /// </summary>
    internal static class InstanceHolder0093
    {
        public static string Invoke(string text)
        {
            return text.Trim();
        }

        public static string Encode(string value)
        {
            return System.Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
