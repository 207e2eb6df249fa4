namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder005
    {
        internal static string Invoke(string format, byte value)
        {
            return value.ToString(format);
        }
    }
}
