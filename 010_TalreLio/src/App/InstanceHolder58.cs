namespace App
{
    /// <summary>Holder for a part of a string.</summary>
    internal static class InstanceHolder58
    {
        internal static string Substring(string text, int startIndex, int length)
        {
            return text.Substring(startIndex, length);
        }
    }
}
