namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder123
    {
        internal static int Invoke(string value)
        {
            return value.Length;
        }
    }
}
