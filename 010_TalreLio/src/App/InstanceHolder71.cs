namespace App
{
    /// <summary>Holder for the rest of a string from an index.</summary>
    internal static class InstanceHolder71
    {
        internal static string SubstringFrom(string text, int startIndex)
        {
            return text.Substring(startIndex);
        }
    }
}
