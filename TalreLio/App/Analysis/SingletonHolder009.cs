namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder009
    {
        internal static string Call(ref int value)
        {
            return value.ToString();
        }
    }
}
