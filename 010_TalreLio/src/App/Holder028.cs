namespace App
{
    /// <summary>Holder for comparing two strings.</summary>
    internal static class Holder028
    {
        internal static bool StringEquals(string first, string second)
        {
            return string.Equals(first, second);
        }
    }
}
