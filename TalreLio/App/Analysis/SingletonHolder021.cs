namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder021
    {
        internal static string Invoke(ref int value, string format)
        {
            return value.ToString(format);
        }
    }
}
