namespace App
{
    /// <summary>Holder for the length of a string.</summary>
    internal static class Holder070
    {
        internal static int GetLength(string text)
        {
            return text.Length;
        }
    }
}
