namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class TextHolder
    {
        internal static string Call(string value)
        {
            return value.ToUpperInvariant();
        }
    }
}
