namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder082
    {
        internal static string Call(string value, int startIndex, int length)
        {
            return value.Substring(startIndex, length);
        }
    }
}
