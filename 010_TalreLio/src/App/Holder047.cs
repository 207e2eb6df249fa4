namespace App
{
    /// <summary>Holder for joining two strings.</summary>
    internal static class Holder047
    {
        internal static string Concat(string first, string second)
        {
            return string.Concat(first, second);
        }
    }
}
