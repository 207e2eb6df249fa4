namespace App
{
    /// <summary>Holder for the character at an index of a string.</summary>
    internal static class InstanceHolder26
    {
        internal static char GetCharAt(string text, int index)
        {
            return text[index];
        }
    }
}
