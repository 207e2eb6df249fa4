namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder128
    {
        internal static string Call(string first, string second)
        {
            return string.Concat(first, second);
        }
    }
}
