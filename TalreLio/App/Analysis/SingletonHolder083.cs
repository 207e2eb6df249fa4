namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder083
    {
        internal static string Call(string value, string oldValue, string newValue)
        {
            return value.Replace(oldValue, newValue);
        }
    }
}
