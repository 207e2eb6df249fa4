namespace App
{
    /// <summary>Holder for whether a string starts with another.</summary>
    internal static class InstanceHolder162
    {
        internal static bool StartsWith(string text, string value)
        {
            return text.StartsWith(value);
        }
    }
}
